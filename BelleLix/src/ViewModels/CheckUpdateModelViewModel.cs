using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Input;
using BelleLix.NetInterface.NetOperators;
using BelleLix.Utilities;
using BelleLix.Views;

namespace BelleLix.ViewModels
{
    /// <summary>
    /// Downloads the updated product models into the model cache, one after another, once the
    /// dialog is shown; closing the dialog cancels the rest.
    /// </summary>
    public class CheckUpdateModelViewModel : IProgressContext
    {
        private readonly CheckUpdateModelDialog _host;

        public CheckUpdateModelViewModel(CheckUpdateModelDialog host, Dictionary<int, string> idToUrl)
        {
            _host = host;
            var urls = new List<string>(idToUrl.Values);
            host.Loaded += (s, e) => ThreadPool.QueueUserWorkItem(o => Download(urls));
        }

        public bool Canceled { get; set; }

        /// <summary>
        /// Closes the dialog, which cancels the downloads still to come.
        /// </summary>
        public ICommand CancelCommand
        {
            get { return new RelayCommand(p => _host.Close()); }
        }

        public void UpdateProgress(double progress)
        {
            _host.Dispatcher.BeginInvoke(new Action(() => _host.progressBar.Value = progress));
        }

        public void UpdateStatus(string status)
        {
            _host.Dispatcher.BeginInvoke(new Action(() => _host.modelNumberText.Text = status));
        }

        public void Finish()
        {
            _host.Dispatcher.BeginInvoke(new Action(() => { if (!Canceled) _host.Close(); }));
        }

        private void Download(List<string> urls)
        {
            for (int i = 0; i < urls.Count && !Canceled; i++)
            {
                UpdateStatus(string.Format("{0} / {1}", i + 1, urls.Count));
                // The cache file is named after the model's url, as Product.LoadInfo expects.
                var name = Path.ChangeExtension(Path.GetFileName(urls[i].TrimEnd('/')), "fpmf");
                ProductOperator.DownloadModel(urls[i], Path.Combine(PathConstants.ProductModelPath, name));
                UpdateProgress(100.0 * (i + 1) / urls.Count);
            }
            Finish();
        }
    }
}
