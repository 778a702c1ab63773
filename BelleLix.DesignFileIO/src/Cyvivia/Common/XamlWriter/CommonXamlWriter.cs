/*
 * Provides static string helpers for XAML output. CheckXamlName turns any text into a name made
 * only of letters, digits and underscores, and HtmlEncode escapes text so it can be placed inside
 * quoted markup.
 */
using System.Linq;
using System.Text;
using System.Windows.Media.Media3D;
using System.Globalization;

namespace Cyvivia.Common.XamlWriter
{
    public class CommonXamlWriter
    {
        public delegate string ResolveImagePathDelegate(System.Windows.Media.Imaging.BitmapSource imageToResolve);

        /// <summary>
        /// Replaces every character other than an ASCII letter, digit or underscore with an
        /// underscore and keeps the length, so "Door-1 (L)" becomes "Door_1__L_"; a leading digit
        /// is kept as it is.
        /// </summary>
        public static string CheckXamlName(string name)
        {
            string retStr = "";

            for (int i = 0; i < name.Length; i++)
            {
                char ch = name[i];

                if (('a' <= ch && 'z' >= ch) || ('A' <= ch && 'Z' >= ch) || ('0' <= ch && '9' >= ch) || ch == '_')
                    retStr += ch;
                else
                    retStr += "_";
            }

            return retStr;
        }

        
        /// <summary>
        /// Null gives an empty string; for example a tab becomes "&amp;#9;", 'é' (233) is kept, and
        /// '日' becomes "&amp;#26085;".
        /// </summary>
        public static string HtmlEncode(string s)
        {
            if (s == null)
                return "";


            var sb = new StringBuilder();

            foreach (char ch in s)
            {
                switch (ch)
                {
                    case '&':
                        sb.Append("&amp;");
                        // continue skips the range check below so the escaped character is not
                        // appended a second time.
                        continue;
                    case '"':
                        sb.Append("&quot;");
                        continue;
                    case '<':
                        sb.Append("&lt;");
                        continue;
                    case '>':
                        sb.Append("&gt;");
                        continue;
                }
                // Control characters below space and characters at 256 or above are written as
                // decimal character references.
                if (ch >= ' ' && ch < 256)
                    sb.Append(ch);
                else
                    sb.Append("&#" + ((int)ch).ToString(NumberFormatInfo.InvariantInfo) + ";");
            }
            return sb.ToString();
        }
    }
}
