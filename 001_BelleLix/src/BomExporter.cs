using System.Linq;
using System.Windows.Controls;
using System.Windows.Documents;

namespace BelleLix
{
    static class BomExporter
    {
        /// <summary>
        /// Prints the bill of materials as a table with the exported columns.
        /// </summary>
        public static void Print(BOM bom)
        {
            var dialog = new PrintDialog();
            if (dialog.ShowDialog() != true)
                return;

            var properties = typeof(ViewModels.ProductViewModel).GetProperties()
                .Where(p => p.GetCustomAttributes(typeof(TableAttribute), true).Length > 0).ToList();
            var rows = new TableRowGroup();
            rows.Rows.Add(new TableRow());
            foreach (var p in properties)
                rows.Rows[0].Cells.Add(new TableCell(new Paragraph(new Bold(new Run(((TableAttribute)p.GetCustomAttributes(typeof(TableAttribute), true)[0]).Header)))));
            foreach (var product in bom.ProductList)
            {
                var row = new TableRow();
                foreach (var p in properties)
                    row.Cells.Add(new TableCell(new Paragraph(new Run(string.Format("{0}", p.GetValue(product, null))))));
                rows.Rows.Add(row);
            }
            var table = new Table();
            table.RowGroups.Add(rows);
            var document = new FlowDocument(table) { PageWidth = dialog.PrintableAreaWidth, ColumnWidth = dialog.PrintableAreaWidth };
            dialog.PrintDocument(((IDocumentPaginatorSource)document).DocumentPaginator, "BOM");
        }
    }
}
