// Stand-in for the WPF Toolkit assembly, which is not served; written from its callers
// (BelleLix MainWindow.xaml: dg:DataGrid with x:Name and ItemsSource).
namespace Microsoft.Windows.Controls
{
    /// <summary>
    /// Hands on to WPF's own DataGrid; its default style applies unchanged.
    /// </summary>
    public class DataGrid : System.Windows.Controls.DataGrid
    {
    }
}
