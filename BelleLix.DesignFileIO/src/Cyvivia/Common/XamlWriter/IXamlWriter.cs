/*
 * Declares a XAML writer: output settings, shared named objects, an image path resolver, and Save,
 * which turns an object into a string.
 */
namespace Cyvivia.Common.XamlWriter
{
    public interface IXamlWriter
    {
        CommonXamlWriter.ResolveImagePathDelegate ResolveImagePath { get; set; }
        System.Collections.Generic.Dictionary<string, object> NamedObjects { get; set; }
        string XamlNamespace { get; set; }
        string RootObject { get; set; }
        string StartComment { get; set; }
        string NumberFormatString { get; set; }
        int IndentStep { get; set; }
        string Save(object obj);
    }
}
