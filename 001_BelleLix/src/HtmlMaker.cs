using System.Linq;
using System.Net;
using System.Text;

namespace BelleLix
{
    static class HtmlMaker
    {
        /// <summary>
        /// The bill of materials as an HTML table, with the same columns as CsvMaker.ToCSV.
        /// </summary>
        public static string ToHTML(this BOM bom)
        {
            var properties = typeof(ViewModels.ProductViewModel).GetProperties()
                .Where(p => p.GetCustomAttributes(typeof(TableAttribute), true).Length > 0).ToList();
            // The page is saved in Encoding.Default (MainWindow), so it declares that charset.
            var sb = new StringBuilder(string.Format("<html><head><meta charset=\"{0}\"><title>BOM</title></head><body><table border=\"1\"><tr>", Encoding.Default.WebName));
            foreach (var p in properties)
                sb.AppendFormat("<th>{0}</th>", WebUtility.HtmlEncode(((TableAttribute)p.GetCustomAttributes(typeof(TableAttribute), true)[0]).Header));
            sb.Append("</tr>");
            foreach (var product in bom.ProductList)
            {
                sb.Append("<tr>");
                foreach (var p in properties)
                    sb.AppendFormat("<td>{0}</td>", WebUtility.HtmlEncode(string.Format("{0}", p.GetValue(product, null))));
                sb.Append("</tr>");
            }
            return sb.Append("</table></body></html>").ToString();
        }
    }
}
