using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;

using BelleLix.Utilities;
using BelleLix.Views;
using BelleLix.NetInterface;

namespace BelleLix
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public class App : Application
    {
        const int SW_SHOWNORMAL = 1;

        private bool _contentLoaded;

        public App()
        {
            string cultureVal = ConfigurationManager.AppSettings["Culture"];
            if (!string.IsNullOrEmpty(cultureVal))
            {
                System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo(cultureVal);
                System.Threading.Thread.CurrentThread.CurrentCulture = ci;
            }

            string cultureUIVal = ConfigurationManager.AppSettings["UICulture"];
            if (!string.IsNullOrEmpty(cultureUIVal))
            {
                System.Globalization.CultureInfo cui = new System.Globalization.CultureInfo(cultureUIVal);
                System.Threading.Thread.CurrentThread.CurrentUICulture = cui;
            }

            string webServerSchema = ConfigurationManager.AppSettings["WebServerSchema"];
            if (!string.IsNullOrEmpty(webServerSchema))
            {
                UriHelper.ServerScheme = webServerSchema;
            }
            string webServerPort = ConfigurationManager.AppSettings["WebServerPort"];
            if (webServerPort != null)
            {
                int port;
                if (int.TryParse(webServerPort, out port))
                {
                    UriHelper.ServerPort = port;
                }
            }
            UriHelper.ServerHost = ConfigurationManager.AppSettings["WebServerHost"] ?? "www.homeplanner.example";

            Application.Current.DispatcherUnhandledException += MainUIThread_DispatcherUnhandledException;
            AppDomain.CurrentDomain.UnhandledException += BackgroundThread_UnhandledExceptionHandler;
        }

        
        /// <summary>
        /// Gets the application title.
        /// </summary>
        public static string AppTitle
        {
            get { return LocResources.MainWindow.BetaBelleLixTitle; }
        }

        /// <summary>
        /// Handles all unhandled exceptions from the main UI thread.
        /// </summary>
        /// <remarks>
        /// I don't want this to be in the MainWindow class, partly because
        /// I don't like putting exception handling code in the UI class.
        /// </remarks>
        private void MainUIThread_DispatcherUnhandledException(object sender, 
            System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            if (e.Exception is InvalidOperationException && e.Exception.Message == "Nullable object must have a value.")
            {
                Log.Warning("Suppressed exception: Nullable object must have a value. {0}", e.ToString());

                e.Handled = true;
            }
            else if (e.Exception is System.ComponentModel.Win32Exception
                    && ((System.ComponentModel.Win32Exception)e.Exception).ErrorCode == -2147467259)
            {
                Log.Warning("Suppressed exception: Win32Exception, e=-2147467259 {0}", e.ToString());

                e.Handled = true;
            }
            else
            {
                SendCrashReport(e.Exception);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Handles all unhandled exceptions from background threads.
        /// </summary>
        private void BackgroundThread_UnhandledExceptionHandler(object sender,
            UnhandledExceptionEventArgs e)
        {
            Exception exception = e.ExceptionObject as Exception;
            // The report touches the main window and shows a dialog, so it runs on the UI thread.
            Dispatcher.Invoke(new Action(() => SendCrashReport(exception)));
        }

        /// <summary>
        /// Shuts the application down and displays an exception report.
        /// </summary>
        private void SendCrashReport(Exception e)
        {
            ((MainWindow)this.MainWindow).SecureFromCrash();

            if (!Log.Current.IsClosed)
            {
                if (e != null)
                {
                    Log.Error("*********************************************************");
                    Log.Error("Exited with an unhandled Exception:");
                    Log.Error("  Exception Source: {0} / {1} / {2}(\"{3}\")", e.Source, e.TargetSite, e.GetType().ToString(), e.Message);
                    Log.Error("  Exception StackTrace: \n{0}", e.StackTrace);
                    if (e.Data != null)
                    {
                        Log.Error("  Extra details:");
                        foreach (System.Collections.DictionaryEntry entry in e.Data)
                        {
                            if (entry.Value != null)
                            {
                                Log.Error("    Data['{0}'] = '{1}'", entry.Key, entry.Value);
                            }
                            else
                            {
                                Log.Error("    Data['{0}'] is null", entry.Key);
                            }
                        }
                    }
                    Log.Error("*********************************************************");
                }
                else
                {
                    Log.Error("SendCrashReport(Exception e=null), so sorry");
                }
            }

            UnhandledExceptionDialog dlg = new UnhandledExceptionDialog
            {
                Owner = this.MainWindow
            };
            dlg.ShowDialog();

            Shutdown(-1);
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // A restart after a crash is not refused for the instance that is closing.
            WaitForRestartedFrom();

            //Gets whether the program is already running.
            Process instance = App.RunningInstance();

            //Activates the instance of the program already running if found.
            if (instance != null)
            {
                Application.Current.Shutdown();
                HandleRunningInstance(instance);

                string title = LocResources.MainWindow.BelleLixMsgTips;
                string warning = LocResources.MainWindow.AnotherApplicationInstanceRunning;
                MessageBox.Show(warning, title, MessageBoxButton.OK, MessageBoxImage.Information);
            }
            else
            {
                Assembly[] loadedAssemblies = LoadAllAssemblies();
                ClassCrawler.Crawl(loadedAssemblies);

                SettingsManager.OnStartup();

                this.MainWindow = new MainWindow();
                this.ShutdownMode = ShutdownMode.OnMainWindowClose;
                this.MainWindow.Show();

                MainWindow mwin = this.MainWindow as MainWindow;

                if (e.Args.Length > 0 && File.Exists(e.Args[0]))
                {
                    mwin.VM.OpenFileCommand(e.Args[0]);
                }
                else
                {
                    mwin.VM.NewFileCommand();
                }

                Log.Notice("App started.");
                
                HostMacInformation hostMacInfo = BelleLix.Utilities.MacAddressFetcher.GetMacAddress();
                Log.Notice("HostName: {0};", hostMacInfo.HostName);
                Log.Notice("MacAddress: {0};", hostMacInfo.MacAddress);
                Log.Notice("BelleLix Guid: {0};", BelleLix.Utilities.AppGuid.GetOrCreateAppGuid());
                Log.Notice("OS: {0};", Environment.OSVersion.VersionString);
            }
        }

        private Assembly[] LoadAllAssemblies()
        {
            List<Assembly> result = new List<Assembly>();

            //Firstly, we load self
            Assembly currentAssembly = Assembly.GetExecutingAssembly();
            result.Add(currentAssembly);

            //Secondly, we load additional plugin assemblies
            string fullFileName = currentAssembly.Location;
            string directory = Path.GetDirectoryName(fullFileName);
            DirectoryInfo dirInfo = new DirectoryInfo(directory);
            FileInfo[] dlls = dirInfo.GetFiles("*.dll");
            foreach (FileInfo dll in dlls)
            {
                // LoadFrom hands back a part the exe has already loaded, so each part registers
                // into the one copy the program uses.
                Assembly assembly;
                try
                {
                    assembly = Assembly.LoadFrom(dll.FullName);
                }
                catch (BadImageFormatException)
                {
                    // A native dll beside the exe is not a managed assembly, so it is skipped.
                    continue;
                }
                result.Add(assembly);
            }

            return result.ToArray();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            Settings.Save();
            SettingsManager.OnExit();
            if (!Log.Current.IsClosed)
            {
      		  Log.Notice("Exited Successfully.");
      		  Log.CloseAndClean();
            }
            base.OnExit(e);
        }

        #region private methods

        /// <summary>
        /// Names the environment variable holding the id of the crashed instance that started
        /// this one (UnhandledExceptionDialog's restart).
        /// </summary>
        internal const string RestartedFromVariable = "BELLELIX_RESTARTED_FROM";

        /// <summary>
        /// Waits (at most half a minute) until the instance that restarted this one has exited.
        /// </summary>
        private static void WaitForRestartedFrom()
        {
            int id;
            if (!int.TryParse(Environment.GetEnvironmentVariable(RestartedFromVariable), out id))
            {
                return;
            }
            Environment.SetEnvironmentVariable(RestartedFromVariable, null);
            try
            {
                Process.GetProcessById(id).WaitForExit(30000);
            }
            catch (ArgumentException)
            {
                // it has already exited
            }
        }

        /// <summary>
        /// Return the running instance of the same exe and do not self
        /// </summary>
        /// <returns>Current running instance</returns>
        private static Process RunningInstance()
        {
            Process current = Process.GetCurrentProcess();
            Process[] processes = Process.GetProcessesByName(current.ProcessName);
            foreach (Process process in processes)
            {
                if (process.Id != current.Id)
                {
                    if (Assembly.GetExecutingAssembly().Location.Replace("/", "\\") == process.MainModule.FileName)
                    {
                        return process;
                    }
                }
            }
            return null;
        }

        #endregion

        #region private static methods

        [DllImport("User32.dll")]
        private static extern bool ShowWindowAsync(IntPtr hWnd, int cmdShow);

        [DllImport("User32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        private static void HandleRunningInstance(Process instance)
        {
            ShowWindowAsync(instance.MainWindowHandle, SW_SHOWNORMAL);
            SetForegroundWindow(instance.MainWindowHandle);
        }

        #endregion
        #region post build generated class

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/BelleLix;component/app.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [STAThread]
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public static void Main()
        {
            SplashScreen spl = new SplashScreen("images/splash.png");
            spl.Show(true);
            App app = new App();
            app.InitializeComponent();
            app.Run();
        }
        #endregion
    }
}
