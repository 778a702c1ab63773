/*
 * Keeps one shared home design whose World can be saved to and loaded from a file, either as
 * compressed XML or in binary form, chosen by an application setting. Instance creates the object
 * on first use, and its constructor builds an empty World and a TransactionHistory bound to this
 * design. FileLoad replaces World only after the loaded world passes its consistency check or is
 * repaired, and every World assignment raises PropertyChanged. The bounds methods union wall
 * junction rectangles, and for 2D also dimension margins and annotations, then pad the result.
 * Walk mode adds one reused Man object to the World with a camera and later removes it.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Windows;
using System.Configuration;
using System.Windows.Media.Media3D;

using BelleLix.Utilities.Serialization;
using BelleLix.Utilities.Compression;
using BelleLix.HomeModel;

namespace BelleLix.HomeModel
{
    public class HomeDesign : IHomeDesign, INotifyPropertyChanged
    {
        #region Fields

        private World _world;
        /// <summary>
        /// Created on first read of Instance; nothing shown ever resets it.
        /// </summary>
        private static HomeDesign _instance;
        /// <summary>
        /// The same Man is reused for every walk mode session; it is added to and removed from the
        /// World rather than recreated.
        /// </summary>
        private Man _man = new Man();
        private readonly TransactionHistory _tranHistory;

        #endregion

        #region Static

        public static HomeDesign Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new HomeDesign();
                }
                return _instance;
            }
        }

        #endregion

        #region Constructor

        private HomeDesign()
        {
            // Assigning through the property raises PropertyChanged, though no handler can be
            // attached yet while the constructor runs.
            World = new World();
            _tranHistory = new TransactionHistory(this);
        }

        #endregion

        #region Properties

        public TransactionHistory TransactionHistory
        {
            get { return _tranHistory; }
        }

        public World World
        {
            get
            {
                return _world;
            }
            set
            {
                _world = value;
                NotifyPropertyChanged("World");
            }
        }

        #endregion

        #region Methods

        public void FileSave(string path)
        {
            // A null or empty path returns without writing anything.
            if (string.IsNullOrEmpty(path))
                return;

            //Directory Check
            string folderPath = Path.GetDirectoryName(path);
            // GetDirectoryName gives an empty string for a bare file name, so directory creation
            // is skipped for that case.
            if (!string.IsNullOrEmpty(folderPath) && !Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }

            //File Save
            using (Stream stream = new FileStream(path, FileMode.Create))
            {
                // Only the presence of the BinaryMh3d key matters, not its value; FileLoad uses
                // the same test, so a file is read back correctly only with the setting it was
                // written under.
                if (ConfigurationManager.AppSettings["BinaryMh3d"] == null)
                {
                    XmlSerializer serializer = new XmlSerializer();
                    CompressionHelper.CompressToStream(serializer.Serialize(World), stream);
                }
                else
                {
                    System.Runtime.Serialization.IFormatter formatter = new BinaryFormatter();
                    formatter.Serialize(stream, World);
                }
            }
        }
        public void FileLoad(string path)
        {
            // Only null returns early; an empty path reaches FileStream, and the exception it
            // throws is reported as InvalidOperationException.
            if (path == null)
                return;

            World world = null;

            try
            {
                using (Stream stream = new FileStream(path, FileMode.Open))
                {
                    if (ConfigurationManager.AppSettings["BinaryMh3d"] == null)
                    {
                        XmlSerializer serializer = new XmlSerializer();
                        string xmlString = CompressionHelper.DecompressFromStream(stream);
                        // The as cast yields null for any other type, which sends control to the
                        // final throw below.
                        world = serializer.Deserialize(xmlString) as World;
                    }
                    else
                    {
                        System.Runtime.Serialization.IFormatter formatter = new BinaryFormatter();
                        // DesignBinder is set as the formatter's binder, which resolves the type
                        // names stored in the stream.
                        formatter.Binder = new DesignBinder();
                        world = (World) formatter.Deserialize(stream);
                    }
                }
            }
            catch (Exception)
            {
                // Every failure while opening, decompressing or deserialising becomes this one
                // message, and the inner exception is not kept.
                throw new InvalidOperationException("File cannot open");
            }

            if (world != null)
            {
                // Fix is attempted only when the check fails; if both fail, the exception is
                // thrown and the current World stays as it was.
                if (!world.InternalConsistencyCheck() && !world.Fix())
                {
                    throw new InvalidOperationException("File cannot open");
                }

                World = world;
            }
            else
                throw new InvalidOperationException("File cannot open");
        }

        public HomeObject FindObject(string name)
        {
            return World.FindObject(name);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        public void Cleanup()
        {
            if (World != null)
            {
                World.Cleanup();
            }
        }

        public Rect GetContentBounds2D()
        {
            Rect bounds = Rect.Empty;

            foreach (WallJunction junction in World.WallJunctionContainer.Children)
            {
                bounds.Union(junction.Bounds2D);
            }
            // The dimension margin is added only when dimensions exist and the junctions gave
            // non-empty bounds, so annotations alone never get it.
            if (World.DimensionContainer.Children.Count > 0 && !bounds.IsEmpty)
            {
                Thickness thickness = World.DimensionContainer.DimensionThickness;
                double left = bounds.Left - thickness.Left;
                double right = bounds.Right + thickness.Right;
                double top = bounds.Top - thickness.Bottom;
                double bottom = bounds.Bottom + thickness.Top;
                bounds = new Rect(new Point(left, top), new Point(right, bottom));
            }
            foreach (HomeObject obj in World.AnnotationContainer.Children)
            {
                bounds.Union(obj.Bounds2D);
            }

            if (bounds.IsEmpty)
            {
                // An empty result is returned as a zero-size rectangle at the origin rather than
                // Rect.Empty.
                return new Rect();
            }

            const double extendRatio = 0.08;
            // For content 10 wide and 4 high, extend is 0.08 × 10 = 0.8, giving a rectangle 11.6
            // by 5.6 shifted 0.8 left and up.
            double extend = extendRatio * Math.Max(bounds.Width, bounds.Height);
            return new Rect(bounds.X - extend, bounds.Y - extend, bounds.Width + extend * 2, bounds.Height + extend * 2);
        }

        public Rect GetContentBounds3D()
        {
            // The 3D bounds consider only wall junctions, leaving out dimensions and annotations.
            Rect bounds = Rect.Empty;

            foreach (WallJunction junction in World.WallJunctionContainer.Children)
            {
                bounds.Union(junction.Bounds2D);
            }

            if (bounds.IsEmpty)
            {
                return new Rect();
            }

            const double extendRatio = 0.08;
            double extend = extendRatio * Math.Max(bounds.Width, bounds.Height);
            return new Rect(bounds.X - extend, bounds.Y - extend, bounds.Width + extend * 2, bounds.Height + extend * 2);
        }

        #endregion

        #region WalkMode

        public Point3D ActivateWalkMode(PerspectiveCamera camera)
        {
            _man.Camera = camera;
            World.AddChild(_man);
            // The location is read after the Man is added, so callers get its position within the
            // current World.
            return _man.WorldLocation;
        }

        public void DeactivateWalkMode()
        {
            _man.Camera = null;
            World.RemoveChild(_man);
        }

        #endregion
    }

}
