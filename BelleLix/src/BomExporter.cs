/*
 * Turns a BOM into rows of strings by reading those ProductViewModel properties that carry
 * TableAttribute, then prints the rows as a WPF table.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;

namespace BelleLix
{
    static class BomExporter
    {
        /// <summary>
        /// The exported columns (TableAttribute) of the bill of materials: the headers, then one
        /// row a product.
        /// </summary>
        internal static List<string[]> ToTable(this BOM bom)
        {
            // Headers and cells both follow this one list in the order GetProperties returns, so
            // the columns stay aligned.
            var properties = typeof(ViewModels.ProductViewModel).GetProperties()
                .Where(p => p.GetCustomAttributes(typeof(TableAttribute), true).Length > 0).ToList();
            var table = new List<string[]> { properties.Select(p => ((TableAttribute)p.GetCustomAttributes(typeof(TableAttribute), true)[0]).Header).ToArray() };
            // Formatting through {0} turns a null value into an empty cell. With three marked
            // properties and two products, the table is three rows of three strings.
            table.AddRange(bom.ProductList.Select(product => properties.Select(p => string.Format("{0}", p.GetValue(product, null))).ToArray()));
            return table;
        }

        /// <summary>
        /// Prints the bill of materials as a table with the exported columns.
        /// </summary>
        public static void Print(BOM bom)
        {
            var dialog = new PrintDialog();
            if (dialog.ShowDialog() != true)
                return;

            var rows = new TableRowGroup();
            foreach (var values in bom.ToTable())
            {
                var row = new TableRow();
                foreach (var value in values)
                    row.Cells.Add(new TableCell(new Paragraph(rows.Rows.Count == 0 ? new Bold(new Run(value)) : (Inline)new Run(value))));
                rows.Rows.Add(row);
            }
            var table = new Table();
            table.RowGroups.Add(rows);
            // Setting ColumnWidth to the printable width keeps the document in a single column
            // across the page.
            var document = new FlowDocument(table) { PageWidth = dialog.PrintableAreaWidth, ColumnWidth = dialog.PrintableAreaWidth };
            dialog.PrintDocument(((IDocumentPaginatorSource)document).DocumentPaginator, "BOM");
        }
    }
}
