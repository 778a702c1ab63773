/*
 * The manager works on the caller's list itself and does not copy it, so Add and Delete change
 * that list directly. Add moves or inserts a path at the front and caps the list at MaxFiles.
 * Every change rebuilds the whole panel, whose menu items each raise FileSelected with their own
 * path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Controls;

namespace BelleLix.Utilities.Mru
{
    public class MruFileOpenEventArgs : EventArgs
    {
        public MruFileOpenEventArgs(string fileName)
        {
            FileName = fileName;
        }

        public string FileName { get; private set; }
    }

    /// <summary>
    /// Shows the recent-files list in a panel, newest first, one entry a file; choosing an entry
    /// raises FileSelected. The list is the one kept in the settings, so it lasts between runs.
    /// </summary>
    public class MruManager
    {
        private const int MaxFiles = 10;
        private readonly List<string> _files;
        private readonly Panel _panel;

        public MruManager(List<string> recentFiles, Panel panel)
        {
            _files = recentFiles;
            _panel = panel;
            Refresh();
        }

        public event EventHandler<MruFileOpenEventArgs> FileSelected;

        public void Add(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
            {
                return;
            }

            // Removing first means a path that is already listed moves to the front rather than
            // appearing twice.
            Remove(fileName);
            _files.Insert(0, fileName);
            if (_files.Count > MaxFiles)
            {
                // With 11 entries, this removes one entry, the oldest, at index 10.
                _files.RemoveRange(MaxFiles, _files.Count - MaxFiles);
            }

            Refresh();
        }

        public void Delete(string fileName)
        {
            Remove(fileName);
            Refresh();
        }

        private void Remove(string fileName)
        {
            // Paths match ignoring case, so "C:\\A.txt" and "c:\\a.txt" count as one entry.
            _files.RemoveAll(f => string.Equals(f, fileName, StringComparison.OrdinalIgnoreCase));
        }

        private void Refresh()
        {
            _panel.Children.Clear();
            for (int i = 0; i < _files.Count; i++)
            {
                string file = _files[i];
                var item = new MenuItem
                {
                    Header = string.Format("_{0} {1}", i + 1, Path.GetFileName(file)),
                    ToolTip = file
                };
                // The handler captures this iteration's file, so each item reports its own path.
                item.Click += (sender, e) =>
                {
                    if (FileSelected != null)
                    {
                        FileSelected(this, new MruFileOpenEventArgs(file));
                    }
                };
                _panel.Children.Add(item);
            }
        }
    }
}
