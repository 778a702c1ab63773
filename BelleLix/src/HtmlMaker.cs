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
            var table = bom.ToTable();
            // The page is saved in Encoding.Default (MainWindow), so it declares that charset.
            var sb = new StringBuilder(string.Format("<html><head><meta charset=\"{0}\"><title>BOM</title></head><body><table border=\"1\">", Encoding.Default.WebName));
            for (int i = 0; i < table.Count; i++)
            {
                sb.Append("<tr>");
                foreach (var value in table[i])
                    sb.AppendFormat(i == 0 ? "<th>{0}</th>" : "<td>{0}</td>", WebUtility.HtmlEncode(value));
                sb.Append("</tr>");
            }
            return sb.Append("</table></body></html>").ToString();
        }
    }
}
