/*
 * Loads the earthsky.xaml resource dictionary from this assembly into this instance the first time
 * InitializeComponent is called. Later calls return at once because _contentLoaded is already set.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media.Animation;
using System.Windows.Media.TextFormatting;
using System.Windows.Media.Media3D;
using Petzold.Media3D;

namespace BelleLix.HomePresenter3D {
    /// <summary>
    /// EarthSky
    /// </summary>
    public class EarthSky : System.Windows.ResourceDictionary, System.Windows.Markup.IComponentConnector {
        
        /// <summary>
        /// This flag is set before LoadComponent runs, so a repeated or nested call to
        /// InitializeComponent does nothing.
        /// </summary>
        private bool _contentLoaded;
        
        public EarthSky() {
        }
        
        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public void InitializeComponent() {
            if (_contentLoaded) {
                return;
            }
            _contentLoaded = true;
            System.Uri resourceLocater = new System.Uri("/BelleLix.HomePresenter3D;component/earthsky.xaml", System.UriKind.Relative);
            System.Windows.Application.LoadComponent(this, resourceLocater);
        }
        
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target) {
            // No elements are wired to fields here: any connection ID only marks the content as
            // loaded, and the target is ignored.
            this._contentLoaded = true;
        }
    }
}
