/*
 * Turns a BOM's product list into comma-separated text: one header row, then one row per product.
 * The columns are the properties of the first product's runtime type that carry TableAttribute,
 * and each is headed by that attribute's Header. The same property list is then read from every
 * product, in the order reflection returned it.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Text;
using DevComponents.WpfRibbon;
using System.Reflection;
using System.Windows;

namespace BelleLix
{
    static class CsvMaker
    {
        public static string ToCSV(this BOM bom)
        {
            // An empty list gives an empty string, with no header row.
            if (bom.ProductList.Count == 0)
                return string.Empty;

            StringBuilder sb = new StringBuilder();

            var properties = bom.ProductList[0].GetType().GetProperties()
                .Where(p => p.GetCustomAttributes(typeof(TableAttribute), true).Count() > 0)
                .ToList();

            var headers = properties.Select(p =>
                (p.GetCustomAttributes(typeof(TableAttribute), true)[0] as TableAttribute).Header);

            sb.AppendLine(string.Join(", ", headers.ToArray()));

            foreach (var product in bom.ProductList)
            {
                // string.Format turns a null value into an empty field. Values are joined as they
                // are, with no quoting.
                var line = properties.Select(p => string.Format("{0}", p.GetValue(product, null)));
                sb.AppendLine(string.Join(", ", line.ToArray()));
            }

            return sb.ToString();
        }
    }

    public class TableAttribute : Attribute
    {
        public string Header { get; private set; }

        public TableAttribute(string header)
        {
            this.Header = header;
        }
    }


}
