/*
 * Provides back, forward and help commands for a help browser view. Each command is built on first
 * access, cached, and acts on the Browser property, so a view must set Browser before the commands
 * do anything. The help command loads HelpPageUri into that browser. All three commands report
 * that they can always execute, so bound buttons stay enabled even when navigation is not
 * possible.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

using BelleLix.Utilities;


using BelleLix.NetInterface;

namespace BelleLix.ViewModels
{
    public class HelpViewModel : DependencyObject 
    {
        #region ForwardCommand

        /// <summary>
        /// Created on the first read of ForwardCommand and reused afterwards, so every binding
        /// receives the same instance.
        /// </summary>
        ICommand _forwardCommand;
        public ICommand ForwardCommand
        {
            get
            {
                if (_forwardCommand == null)
                {
                    _forwardCommand = new RelayCommand(parameter =>
                    {
                        try
                        {
                            // CanGoForward is checked first, so a click with no forward history
                            // does nothing. Exceptions thrown by the browser are caught and
                            // ignored.
                            if (Browser != null && Browser.CanGoForward)
                            {
                                Browser.GoForward();
                            }
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                    ,
                    parameter =>
                    {
                        return true;
                    });
                }
                return _forwardCommand;
            }
        }

        #endregion

        #region BackCommand

        ICommand _backCommand;
        public ICommand BackCommand
        {
            get
            {
                if (_backCommand == null)
                {
                    _backCommand = new RelayCommand(parameter =>
                    {
                        try
                        {
                            if (Browser != null && Browser.CanGoBack)
                            {

                                Browser.GoBack();
                            }
                        }
                        catch (System.Exception)
                        {
                        }
                    }
                    ,
                    parameter =>
                    {
                        return true;
                    });
                }
                return _backCommand;
            }
        }

        #endregion
       
        #region Browser
        /// <summary>
        /// Null until assigned, and while it is null all three commands do nothing.
        /// </summary>
        public WrappedWebBrowser Browser { get; set; }
        #endregion

        #region HelpCommand

        ICommand _helpCommand;
        public ICommand HelpCommand
        {
            get
            {
                if (_helpCommand == null)
                {
                    _helpCommand = new RelayCommand(parameter =>
                    {
                        
                        if (Browser != null)
                        {
                            // HelpPageUri is read when the command runs, so changes made after the
                            // command is created still take effect.
                            Browser.Source = this.HelpPageUri;
                        }
                    }
                    ,
                    parameter =>
                    {
                        return true;
                    });
                }
                return _helpCommand;
            }
        }

        #endregion

        #region HelpPageUri
        public Uri HelpPageUri { get; set; }
        #endregion
    }
}
