/*
 * Shows a window after an unhandled error, where the user can read the log, give up, or restart,
 * and can opt to send a report either way. The constructor creates the view model and wires the
 * details hyperlink. The ViewModel setter keeps DataContext in step so that bindings follow it.
 * Both buttons close the window before sending the report, and only when SendReport is set.
 * Restart then relaunches the executable, passing the recovery file when one exists.
 */
using BelleLix.NetInterface.NetOperators;
using BelleLix.Utilities;
using BelleLix.ViewModels;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Navigation;

namespace BelleLix.Views
{
    /// <summary>
    /// BelleLix未ハンドリング示ウィンドウクラス
    /// </summary>
    public partial class UnhandledExceptionDialog : Window
    {
        /// <summary>
        /// BelleLix未ハンドリング示ビューモデル
        /// </summary>
        private UnhandledExceptionViewModel _viewModel;

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainabilitye", "CA1506:AvoidExcessiveClassCoupling")]
        public UnhandledExceptionDialog()
        {
            this.InitializeComponent();
            // Assigning through the property rather than the field also sets DataContext, so the
            // bindings see this instance.
            this.ViewModel = new UnhandledExceptionViewModel();
            this.UnhandledExceptionHyperlink.Click += this.UnhandledExceptionHyperlink_Click;
        }

        /// <summary>
        /// 未処理問題内容を下記のハイパーリンクオブジェクトをClickした時に発生する事件
        /// </summary>
        private void UnhandledExceptionHyperlink_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new ExceptionReportDialog();
            dialog.Owner = this;
            // The report shows the whole log as it stands at the moment of the click.
            dialog.ViewModel.ReportText = Log.Current.ReadAll();
            dialog.ShowDialog();
        }

        /// <summary>
        /// 未処理問題を伝えるビューモデル
        /// </summary>
        public UnhandledExceptionViewModel ViewModel
        {
            get
            {
                return this._viewModel;
            }

            set
            {
                this._viewModel = value;
                this.DataContext = this._viewModel;
            }
        }

        /// <summary>
        /// 未処理問題に関する全てのデータを送る
        /// </summary>
        private void HandleSendingReport()
        {
            // もし送る指定がなければ返送する
            if (null == this.ViewModel || false == this.ViewModel.SendReport)
            {
                return;
            }

            try
            {
                // Any exception from sending or from the message box is discarded, so the calling
                // button handler still finishes, including the relaunch on restart.
                LogOperator.CloseAndSendReport();
                var succeeded = LocResources.MainWindow.SendReportSucceeded;
                var thanks = LocResources.MainWindow.ThanksForYourFeedBack;
                var title = LocResources.MainWindow.BelleLixTitle;
                // The message box has no owner because this window is already closed by the time
                // it appears.
                MessageBox.Show(string.Format("{0} {1}", succeeded, thanks), title, MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Giveup buttonの 'Click'イベントハンドラ
        /// </summary>
        private void GiveUp_Click(object sender, RoutedEventArgs e)
        {
            // Marking the routed event handled stops it from bubbling to parent elements.
            e.Handled = true;

            this.Close();
            this.HandleSendingReport();
        }

        /// <summary>
        /// RestartAppのButtonの 'Click'イベントハンドラ
        /// </summary>
        private void RestartApp_Click(object sender, RoutedEventArgs e)
        {
            e.Handled = true;

            this.Close();
            this.HandleSendingReport();

            // This relaunches the same executable that is running this dialog. The new instance
            // inherits this process's id and waits for it to close before its single-instance
            // check (App.OnStartup).
            System.Environment.SetEnvironmentVariable(App.RestartedFromVariable, Process.GetCurrentProcess().Id.ToString());
            var belleLixPath = Assembly.GetExecutingAssembly().Location;
            // The recovery path is wrapped in quotes so that a path with spaces reaches the new
            // process as a single argument.
            if (File.Exists(PathConstants.RecoveryFileName))
            {
                Process.Start(belleLixPath, string.Format("\"{0}\"", PathConstants.RecoveryFileName));
            }
            else
            {
                Process.Start(belleLixPath);
            }
        }

        /// <summary>
        /// ReportToFuwoのHyperlinkのナビゲーション要求があると、実行される事件ハンドラ
        /// </summary>
        private void ReportToTelletoHyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            var pageUri = this.ReportToTelletoHyperlink.NavigateUri.ToString();
            Process.Start(new ProcessStartInfo(pageUri));
            // Marking the event handled keeps the hyperlink from also navigating on its own.
            e.Handled = true;
        }
    }
}
