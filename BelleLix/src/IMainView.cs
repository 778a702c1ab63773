/*
 * Abstracts the main window: tabs, 2D and 3D views, the cursor, popups, and the save, open and
 * save-changes prompts.
 */
#region

using System.Windows;
using System.Windows.Input;

#endregion

namespace BelleLix
{
    public interface IMainView
    {
        UIElement ProductWebBrowser { get; }
        Cursor Cursor { get; set; }
 
        UIElement View2DTab { get; }
        UIElement View3DTab { get; }
        UIElement BOMTab { get; }
        UIElement SelectedTab { get; set; }
        UIElement SelectedElement { get; }

        UIElement View2D { get; }
        UIElement View3D { get; }
 
        void CleanPopup();

        /// <summary>
        /// A null result gives a third outcome beside true and false.
        /// </summary>
        bool? AskSave();
        /// <summary>
        /// The file name is passed by ref, so it goes in and can come back changed.
        /// </summary>
        bool ShowSaveDialog(ref string fileName);
        bool ShowOpenDialog(out string fileName);

        string Untitled { get; }

        void OnSaveFile();

        void OnLoadFile();
    }
}
