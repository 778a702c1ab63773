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
            var sb = new StringBuilder("<html><head><meta charset=\"utf-8\"><title>BOM</title></head><body><table border=\"1\"><tr>");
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
