/*
 * The FilterEntry list becomes the Win32 filter string each time a dialog is shown. Show copies
 * these settings into a new Microsoft.Win32 dialog and copies the chosen path back into FileName
 * only when the user confirms, so a cancelled dialog leaves FileName and Extension as they were.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using Microsoft.Win32;

namespace BelleLix.Utilities.Dialogs
{
    /// <summary>
    /// One line of a file dialog's type list: its description and its pattern (e.g. *.png).
    /// </summary>
    public class FilterEntry
    {
        public FilterEntry(string description, string pattern)
        {
            Description = description;
            Pattern = pattern;
        }

        public string Description { get; private set; }

        public string Pattern { get; private set; }
    }

    /// <summary>
    /// Open and save dialogs over Microsoft.Win32's, built from a list of filter entries.
    /// </summary>
    public class FileDialog
    {
        public FileDialog()
        {
            Filter = new List<FilterEntry>();
        }

        public static FileDialog CreateDialog(string description, string pattern)
        {
            var dialog = new FileDialog();
            dialog.Filter.Add(new FilterEntry(description, pattern));
            // TrimStart drops every leading '*' and '.', so "*.png" gives "png".
            dialog.DefaultExtension = pattern.TrimStart('*', '.');
            return dialog;
        }

        public List<FilterEntry> Filter { get; private set; }

        public string DefaultExtension { get; set; }

        public string FileName { get; set; }

        public string InitialDirectory { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// The chosen file's extension without its dot.
        /// </summary>
        public string Extension
        {
            // A null FileName yields an empty extension, and "plans\\house.png" yields "png".
            get { return Path.GetExtension(FileName ?? string.Empty).TrimStart('.'); }
        }

        public bool ShowSave(Window owner)
        {
            return Show(new SaveFileDialog { OverwritePrompt = true }, owner);
        }

        public bool ShowOpen(Window owner)
        {
            return Show(new OpenFileDialog { CheckFileExists = true }, owner);
        }

        private bool Show(Microsoft.Win32.FileDialog dialog, Window owner)
        {
            // Each entry becomes "Description|Pattern" and entries are joined by '|', so two
            // entries give "PNG|*.png|JPEG|*.jpg".
            dialog.Filter = string.Join("|", Filter.Select(f => f.Description + "|" + f.Pattern));
            dialog.DefaultExt = DefaultExtension;
            dialog.AddExtension = true;
            // An unset FileName is passed as the empty string.
            dialog.FileName = FileName ?? string.Empty;
            dialog.InitialDirectory = InitialDirectory;
            if (Title != null)
            {
                dialog.Title = Title;
            }

            // ShowDialog returns a nullable bool, and only true counts as success.
            bool result = dialog.ShowDialog(owner) == true;
            if (result)
            {
                FileName = dialog.FileName;
            }

            return result;
        }
    }
}
