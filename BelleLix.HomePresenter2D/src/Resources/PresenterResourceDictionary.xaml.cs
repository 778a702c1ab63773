/*
 * Exposes one shared, lazily built instance of a XAML resource dictionary and reads typed values
 * from it by key. The cursor properties each pass a short name to FindCursor. FindCursor prefixes
 * that name with "Cursor", fetches a TextBlock resource and returns that element's Cursor. When
 * the lookup fails, it falls back to the arrow cursor.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Media;
using BelleLix.HomePresenter2D.Properties;

namespace BelleLix.HomePresenter2D.Resources
{
    public partial class PresenterResourceDictionary
    {
        /// <summary>
        /// Holds the single instance and stays null until Instance is first read.
        /// </summary>
        static PresenterResourceDictionary _instance;
        
        /// <summary>
        /// Private, so instances come only from Instance; InitializeComponent loads the resources
        /// declared in the XAML part of this class.
        /// </summary>
        private PresenterResourceDictionary()
        {
            InitializeComponent();
        }

        public static PresenterResourceDictionary Instance
        {
            get
            {
                if (_instance == null)
                {
                    // Built on the first get; every later get returns this same object.
                    _instance = new PresenterResourceDictionary();
                }
                return _instance;
            }
        }

        #region Properties

        public ImageBrush RotateHandleBrush
        {
            get
            {
                // The as cast yields null instead of throwing when the key is missing or holds
                // something other than an ImageBrush.
                return this["RotateHandleBrush"] as ImageBrush;
            }
        }

        public string SampleText
        {
            get
            {
                // Read from the project's Resource strings, not from this dictionary.
                return Resource.SampleText;
            }
        }

        #endregion //Properties

        #region Cursor


        public Cursor DrawEllipseCursor
        {
            get
            {
                return FindCursor("DrawEllipse");
            }
        }

        public Cursor DrawRectangleCursor
        {
            get
            {
                return FindCursor("DrawRectangle");
            }
        }

        public Cursor DrawLineCursor
        {
            get
            {
                return FindCursor("DrawLine");
            }
        }

        public Cursor DrawRulerCursor
        {
            get
            {
                return FindCursor("DrawRuler");
            }
        }

        public Cursor DrawRoomCursor
        {
            get
            {
                return FindCursor("DrawRoom");
            }
        }

        public Cursor ExtendLeftRightCursor
        {
            get
            {
                return FindCursor("ExtendLeftRight");
            }
        }

        public Cursor ExtendUpDownCursor
        {
            get
            {
                return FindCursor("ExtendUpDown");
            }
        }

        public Cursor PanMouseDownCursor
        {
            get
            {
                return FindCursor("PanMouseDown");
            }
        }

        public Cursor PanMouseUpCursor
        {
            get
            {
                return FindCursor("PanMouseUp");
            }
        }

        public Cursor PolyHandleCursor
        {
            get
            {
                return FindCursor("PolyHandle");
            }
        }

        public Cursor RotateCursor
        {
            get
            {
                return FindCursor("Rotate");
            }
        }

        public Cursor DrawTextCursor
        {
            get
            {
                // The key here is "Text", so the resource looked up is "CursorText", not
                // "CursorDrawText".
                return FindCursor("Text");
            }
        }

        public Cursor WalkCursor
        {
            get
            {
                return FindCursor("Walk");
            }
        }

        public Cursor ZoomCursor
        {
            get
            {
                return FindCursor("Zoom");
            }
        }

        public Cursor ZoomInCursor
        {
            get
            {
                return FindCursor("ZoomIn");
            }
        }

        public Cursor ZoomOutCursor
        {
            get
            {
                return FindCursor("ZoomOut");
            }
        }

        private Cursor FindCursor(string key)
        {
            // For example, "ZoomIn" becomes the resource key "CursorZoomIn".
            key = "Cursor" + key;

            try
            {
                // A missing key returns null and makes text.Cursor throw, and a value that is not
                // a TextBlock makes the cast throw; both land in the catch.
                TextBlock text = (TextBlock)this[key];
                return text.Cursor;
            }
            catch (Exception)
            {
                // Any lookup failure yields the standard arrow cursor rather than an exception.
                return Cursors.Arrow;
            }
        }
        #endregion
    }
}
