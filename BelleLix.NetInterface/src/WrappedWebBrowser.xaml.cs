using Microsoft.Win32;
using BelleLix.WebInterface;
using System;
using System.Net;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Threading;

namespace BelleLix.NetInterface
{
    /// <summary>
    /// The wrapped web browser event handler
    /// </summary>
    /// <param name="sender">The sender</param>
    /// <param name="e">The arguments</param>
    public delegate void WrappedWebBrowserLoadCompletedEventHandler(object sender, WrappedWebBrowserEventArgs e);

    /// <summary>
    /// This browser is a wrapper of WebBrowser which would start inside a thread of the distacted one
    /// </summary>
    public partial class WrappedWebBrowser : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// The session id name in HTTP cookie
        /// </summary>
        private static string SessionIdName = "sessionid";

        /// <summary>
        /// The load completed event, which means a request has been finished
        /// </summary>
        public event WrappedWebBrowserLoadCompletedEventHandler LoadCompleted;

        /// <summary>
        /// The web browser thread
        /// </summary>
        private Thread _webBrowserThread;

        /// <summary>
        /// The web thread dispatcher
        /// </summary>
        private Dispatcher _webDispatcher;

        /// <summary>
        /// The internal web browser
        /// </summary>
        private System.Windows.Forms.WebBrowser _browser;

        /// <summary>
        /// The internal lock for start initializing the browser
        /// </summary>
        private EventWaitHandle _webStart = new EventWaitHandle(false, EventResetMode.ManualReset);

        /// <summary>
        /// Gets or set the last progress percentage
        /// </summary>
        private int _lastProgress;

        /// <summary>
        /// Gets or set the last loading state
        /// </summary>
        private bool _lastLoading;

        /// <summary>
        /// The internal session regex
        /// </summary>
        private readonly Regex _sessionRegex = new Regex(SessionIdName + @"=([0-9a-f]{32})");

        /// <summary>
        /// Constructs the web browser
        /// </summary>
        public WrappedWebBrowser()
        {
            InitializeComponent();

            // This is set before the browser thread starts. SetProgress reads it later on the UI
            // thread.
            ProgressBarEnabled = true;

            // startup the browser thread
            _webBrowserThread = new Thread(this.BrowserThreadEntry);
            // The WinForms WebBrowser needs a single-threaded apartment, so the thread must be set
            // to STA before it starts.
            _webBrowserThread.SetApartmentState(ApartmentState.STA);
            // A background thread does not keep the process alive when its dispatcher is never
            // shut down.
            _webBrowserThread.IsBackground = true;
            _webBrowserThread.Name = "WrappedWebBrowser";
            _webBrowserThread.Start();
        }

        /// <summary>
        /// Shuts down the browser thread
        /// </summary>
        ~WrappedWebBrowser()
        {
            // The finalizer only asks the browser dispatcher to stop and touches no control. The
            // field is null once Window_Closed has already shut it down.
            if (_webDispatcher != null)
            {
                _browser = null;
                _webBrowserThread = null;

                // shutdown
                _webDispatcher.BeginInvokeShutdown(System.Windows.Threading.DispatcherPriority.Normal);

                _webDispatcher = null;
            }
        }

        /// <summary>
        /// Waits until the browser created
        /// </summary>
        private void WaitStart()
        {
            // The caller blocks until the browser thread has created the control. The manual-reset
            // handle then stays set for all later calls.
            _webStart.WaitOne();
            // The browser is placed in the host on the first call that needs it, and only once.
            if (_formsHost.Child == null)
            {
                // no browser, add one
                _formsHost.Child = _browser;
            }
        }

        /// <summary>
        /// The SessionLoginBrowser loaded the resource
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The arguments</param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The subscription is paired with the removal in Unloaded, so repeated Loaded events
            // do not add duplicate handlers.
            _cancel.Click += new RoutedEventHandler(_cancel_Click);

            // The browser thread ends with the window that holds this control; the finalizer
            // cannot run while that thread keeps the control reachable.
            Window window = Window.GetWindow(this);
            if (window != null)
            {
                // Removing before adding keeps a single subscription when Loaded fires more than
                // once for the same window.
                window.Closed -= Window_Closed;
                window.Closed += Window_Closed;
            }
        }

        /// <summary>
        /// Closing the owning window stops the browser thread's dispatcher. Clearing the field
        /// keeps the finalizer from requesting a second shutdown.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            ((Window)sender).Closed -= Window_Closed;
            if (_webDispatcher != null)
            {
                _webDispatcher.BeginInvokeShutdown(DispatcherPriority.Normal);
                _webDispatcher = null;
            }
        }

        private void _userControl_Unloaded(object sender, RoutedEventArgs e)
        {
            _cancel.Click -= new RoutedEventHandler(_cancel_Click);
        }

        /// <summary>
        /// The cancel button is clicked
        /// </summary>
        /// <param name="sender">The sender</param>
        /// <param name="e">The arguments</param>
        private void _cancel_Click(object sender, RoutedEventArgs e)
        {
            // Stop must run on the browser thread. BeginInvoke returns without waiting for it.
            WaitStart();
            _browser.BeginInvoke((MethodInvoker)(() =>
                {
                    _browser.Stop();
                }));
        }

        #region Properties

        /// <summary>
        /// IsLoading dependence property
        /// </summary>
        public static readonly DependencyProperty IsLoadingProperty =
        DependencyProperty.Register("IsLoading", typeof(bool), typeof(WrappedWebBrowser), new UIPropertyMetadata(true));

        /// <summary>
        /// ShowProgress dependency property
        /// </summary>
        public static readonly DependencyProperty ShowProgressProperty =
            DependencyProperty.Register("ShowProgress", typeof(bool), typeof(WrappedWebBrowser), new UIPropertyMetadata(false));

        /// <summary>
        /// Progress dependency property
        /// </summary>
        public static readonly DependencyProperty ProgressProperty =
            DependencyProperty.Register("Progress", typeof(int), typeof(WrappedWebBrowser), new UIPropertyMetadata(0));

        /// <summary>
        /// DocumentTitle dependency property
        /// </summary>
        public static readonly DependencyProperty DocumentTitleProperty =
            DependencyProperty.Register("DocumentTitle", typeof(string), typeof(WrappedWebBrowser), new UIPropertyMetadata(string.Empty));

        /// <summary>
        /// Gets or sets if it is loading
        /// </summary>
        public bool IsLoading
        {
            get { return (bool)GetValue(IsLoadingProperty); }
            set { SetValue(IsLoadingProperty, value); }
        }

        /// <summary>
        /// Gets or sets if it should show the progress
        /// </summary>
        public bool ShowProgress
        {
            get { return (bool)GetValue(ShowProgressProperty); }
            set { SetValue(ShowProgressProperty, value); }
        }

        /// <summary>
        /// Gets or sets the current progress
        /// </summary>
        public int Progress
        {
            get { return (int)GetValue(ProgressProperty); }
            set { SetValue(ProgressProperty, value); }
        }

        /// <summary>
        /// Gets the document title
        /// </summary>
        public string DocumentTitle
        {
            get { return (string)GetValue(DocumentTitleProperty); }
            set { SetValue(DocumentTitleProperty, value); }
        }

        /// <summary>
        /// Gets if it can browse the next entry
        /// </summary>
        public bool CanGoForward
        {
            get
            {
                WaitStart();
                // Getters use Invoke, which blocks until the browser thread answers, so a browser
                // thread busy in a long handler stalls the caller.
                return (bool)_browser.Invoke(new Func<bool>(() =>
                {
                    return _browser.CanGoForward;
                }));
            }
        }

        /// <summary>
        /// Gets if it can browse the previous entry
        /// </summary>
        public bool CanGoBack
        {
            get
            {
                WaitStart();
                return (bool)_browser.Invoke(new Func<bool>(() =>
                {
                    return _browser.CanGoBack;
                }));
            }
        }

        /// <summary>
        /// Forwards
        /// </summary>
        public void GoForward()
        {
            WaitStart();
            _browser.BeginInvoke((MethodInvoker)(() =>
            {
                _browser.GoForward();
            }));
        }

        /// <summary>
        /// Backwards
        /// </summary>
        public void GoBack()
        {
            WaitStart();
            _browser.BeginInvoke((MethodInvoker)(() =>
            {
                _browser.GoBack();
            }));
        }

        /// <summary>
        /// Invokes the script according to specified name
        /// </summary>
        /// <param name="scriptName">The script name</param>
        /// <param name="args">The arguments</param>
        public void InvokeScript(string scriptName, params object[] args)
        {
            WaitStart();
            _browser.BeginInvoke((MethodInvoker)(() =>
            {
                // The script runs asynchronously on the browser thread, so its result and any
                // error do not reach the caller.
                _browser.Document.InvokeScript(scriptName, args);
            }));
        }

        /// <summary>
        /// Gets or sets the session id in the browser
        /// </summary>
        public string SessionId { get; private set; }

        /// <summary>
        /// Gets the session cookie
        /// </summary>
        public Cookie SessionCookie
        {
            get
            {
                // The domain is the current page's host, read through the browser thread.
                // SessionId is null until a matching cookie has been seen.
                return new Cookie(SessionIdName, SessionId) { Domain = Source.Host };
            }
        }

        /// <summary>
        /// Gets the current page
        /// </summary>
        public Uri Source
        {
            get
            {
                WaitStart();
                return (Uri)_browser.Invoke(new Func<Uri>(() =>
                {
                    return _browser.Url;
                }));
            }
            set
            {
                WaitStart();
                // Setters are posted without waiting, so reading Source right after setting it can
                // still return the previous page.
                _browser.BeginInvoke((Action<Uri>)((uri) =>
                {
                    _browser.Url = uri;
                }), value);
            }
        }

        /// <summary>
        /// Gets or sets the scripting environment
        /// </summary>
        public object ObjectForScripting
        {
            get
            {
                WaitStart();
                return _browser.ObjectForScripting;
            }
            set
            {
                WaitStart();
                _browser.ObjectForScripting = value;
            }
        }

        /// <summary>
        /// The document of current view
        /// </summary>
        public HtmlDocument Document
        {
            get
            {
                WaitStart();
                return _browser.Document;
            }
        }

        /// <summary>
        /// Gets or sets if the scroll bars are showable
        /// </summary>
        public bool ScrollBarsEnabled
        {
            get
            {
                WaitStart();
                return (bool)_browser.Invoke(new Func<bool>(() => {
                    return _browser.ScrollBarsEnabled;
                }));
            }
            set
            {
                WaitStart();
                _browser.BeginInvoke((Action<bool>)((enab) =>
                {
                    _browser.ScrollBarsEnabled = enab;
                }), value);
            }
        }

        /// <summary>
        /// Gets or sets if it shows the progress bar
        /// </summary>
        public bool ProgressBarEnabled { get; set; }

        #endregion

        /// <summary>
        /// The entry of browser thread
        /// </summary>
        private void BrowserThreadEntry()
        {
            // Creating the control and subscribing on this thread makes it the owner, so all
            // browser events are raised here.
            _browser = new System.Windows.Forms.WebBrowser();

            _browser.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(_browser_DocumentCompleted);
            _browser.Navigating += new WebBrowserNavigatingEventHandler(_browser_Navigating);
            _browser.ProgressChanged += new WebBrowserProgressChangedEventHandler(_browser_ProgressChanged);
            _browser.DocumentTitleChanged += new EventHandler(_browser_DocumentTitleChanged);
            // The handle is made on this thread, so the other threads' BeginInvoke calls reach it
            // even before the host shows the browser.
            _browser.CreateControl();

            // allows other thread to use this object
            _webStart.Set();

            // startup the dispatcher
            _webDispatcher = Dispatcher.CurrentDispatcher;
            // The browser raises events only while this thread pumps messages. Run returns after
            // BeginInvokeShutdown.
            Dispatcher.Run();
        }

        /// <summary>
        /// Sets the progress state and percentage of current loading status
        /// </summary>
        /// <param name="progress">The percentage</param>
        /// <param name="loading">If it is loading or not</param>
        private void SetProgress(int progress, bool loading)
        {
            // Only changes are posted to the UI thread. The two fields are used only from browser
            // events on this thread.
            if (progress != _lastProgress || loading != _lastLoading)
            {
                _lastProgress = progress;
                _lastLoading = loading;
                // Dispatcher here is the control's UI dispatcher, not the browser thread's; the
                // dependency properties must be set on the UI thread.
                Dispatcher.BeginInvoke((Action<bool, int>)((l, p) =>
                {
                    IsLoading = l;
                    // The bar is visible only while loading and when ProgressBarEnabled is true.
                    ShowProgress = l && ProgressBarEnabled;
                    Progress = p;
                }), loading, progress);
            }
        }

        private void _browser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // DocumentCompleted also fires for frames. Only the event whose Url matches the
            // top-level page reads the cookie and ends the progress.
            if (_browser.ReadyState == WebBrowserReadyState.Complete)
            {
                // Errors while reading the cookie are swallowed, so LoadCompleted is still raised.
                try
                {
                    if (e.Url == _browser.Url)
                    {
                        if (Document.Cookie != null)
                        {
                            // Only "sessionid=" followed by exactly 32 lowercase hex digits
                            // matches. Without a match, the previous SessionId is kept.
                            Match m = _sessionRegex.Match(Document.Cookie);
                            if (m.Success)
                            {
                                SessionId = m.Groups[1].Value;
                            }
                        }

                        // only the last request will update the progress
                        SetProgress(100, false);
                    }
                }
                catch
                {
                    // nothing todo
                }

                // call web app load completed
                if (LoadCompleted != null)
                {
                    // This cookie takes its domain from the completed URL, which for a frame can
                    // differ from SessionCookie's, taken from Source.
                    var sessionCookie = new Cookie(SessionIdName, SessionId);
                    sessionCookie.Domain = e.Url.Host;
                    // The event is raised asynchronously on the UI thread, never on the browser
                    // thread.
                    Dispatcher.BeginInvoke((Action<WrappedWebBrowserEventArgs>)(args =>
                    {
                        LoadCompleted(this, args);
                    }), new WrappedWebBrowserEventArgs() { Uri = e.Url, SessionCookie = sessionCookie });
                }
            }
        }

        private void _browser_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            // Every navigation, including one inside a frame, resets the bar to 0 and marks
            // loading.
            SetProgress(0, true);
        }

        private void _browser_ProgressChanged(object sender, WebBrowserProgressChangedEventArgs e)
        {
            // Progress arriving after completion is ignored, so a late event cannot reopen the
            // bar.
            if (!_lastLoading)
            {
                return;
            }

            if (e.MaximumProgress > 0)
            {
                // The multiplication comes first to avoid integer truncation, e.g. 3000 of 12000
                // gives 25.
                SetProgress((int)(100 * e.CurrentProgress / e.MaximumProgress), true);
            }
            else
            {
                // An unknown or zero maximum shows 100 while loading goes on.
                SetProgress(100, true);
            }
        }

        private void _browser_DocumentTitleChanged(object sender, EventArgs e)
        {
            // The title is read here on the browser thread and passed as a value, so the UI thread
            // never touches the browser.
            Dispatcher.BeginInvoke((Action<string>)((title) =>
            {
                DocumentTitle = title;
            }), _browser.DocumentTitle);
        }
    }
}
