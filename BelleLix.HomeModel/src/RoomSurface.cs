/*
 * A surface belonging to a Room. It holds an outline, a stored area, a colour or material, a
 * thickness, texture placement and area-label settings, and most setters raise a property-changed
 * notification. A material is kept both in the Material property and as a child, and choosing a
 * colour drops any material, so the two are alternatives. Interactive removal of a surface removes
 * its whole room. Ceiling is the same surface turned 180 degrees about the X axis.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media.Media3D;
using BelleLix.MathEx;
using BelleLix.Utilities.Serialization;
using System.Windows.Media;
using BelleLix.Utilities.Surrogates;
using DeprecatedAttribute = BelleLix.Utilities.Serialization.DeprecatedPropertiesAttribute;

namespace BelleLix.HomeModel
{
    [Serializable()]
    public class RoomSurface : HomeObject, IMaterial
    {

        #region Public Properties

        /// <summary>
        /// This auto-property raises nothing, including when its points are edited; Update exists
        /// to announce such edits.
        /// </summary>
        public Collection<Point3D> Contour { get; set; }

        private double _areaValue;
        /// <summary>
        /// Stored as given; nothing here recomputes it from Contour.
        /// </summary>
        public double Area
        {
            get { return _areaValue; }
            set
            {
                _areaValue = value;
                NotifyPropertyChanged("Area");
            }
        }

        /// <summary>
        /// Builds a new PolygonHelper over the current contour on every call.
        /// </summary>
        public bool IsPointInside(Point3D point)
        {
            PolygonHelper polygonHelper = new PolygonHelper(Contour);
            return polygonHelper.IsPointInside(point);
        }

        private HomeMaterial _material;
        /// <summary>
        /// Assigning the current material does nothing. Otherwise the old material is removed from
        /// the children, and the new one is given this surface as its Parent and inserted.
        /// Assigning null only detaches the old material.
        /// </summary>
        public HomeMaterial Material
        {
            get { return _material; }
            set
            {
                if (_material != value)
                {
                    if (_material != null)
                    {
                        RemoveChild(_material);
                    }
                    _material = value;
                    if (_material != null)
                    {
                        _material.Parent = this;
                        InsertChild(_material);
                    }
                    NotifyPropertyChanged("Material");
                }
            }
        }

        /// <summary>
        /// Forwards to the owning room, so deleting a surface interactively deletes the room; this
        /// needs the room given to the constructor to be non-null.
        /// </summary>
        public override void InteractiveRemove()
        {
            _room.InteractiveRemove();
        }

        /// <summary>
        /// A HomeMaterial replaces the current material instead of being added beside it, and
        /// always reports success. A Carpet skips base.AddChild and is inserted directly. Every
        /// other child goes through the base rules.
        /// </summary>
        public override bool AddChild(HomeObject child)
        {
            if (child is HomeMaterial)
            {
                Material = (HomeMaterial)child;
                return true;
            }
            else if (child is Carpet)
            {
                return InsertChild(child);
            }
            else
            {
                return base.AddChild(child);
            }
        }

        /// <summary>
        /// Stored as a ColorSurrogate; the property relies on implicit conversions between it and
        /// Color in both directions.
        /// </summary>
        private ColorSurrogate _color = Colors.LightYellow;
        public Color Color
        {
            get { return _color; }
            set
            {
                // Choosing a colour clears any material, even when the colour value is unchanged;
                // only the same colour with no material is a no-op. Example: a tiled surface whose
                // colour is already LightYellow loses its tile when LightYellow is assigned again.
                if (value != _color || Material != null)
                {
                    _color = value;
                    Material = null;
                    NotifyPropertyChanged("Color");
                }
            }
        }

        private double _thickness = 0.01d;
        public double Thickness
        {
            get { return this._thickness; }
            set
            {
                // Notifies only on an actual change; the default of 0.01 applies until a value is
                // set.
                if (this._thickness != value)
                {
                    this._thickness = value;
                    NotifyPropertyChanged("Thickness");
                }
            }
        }

        private double _textureScale = 1.0;
        public double TextureScale
        {
            get { return this._textureScale; }
            set
            {
                this._textureScale = value;
                NotifyPropertyChanged("TextureScale");
            }
        }

        private double _textureAngle;
        public double TextureAngle
        {
            get { return this._textureAngle; }
            set
            {
                this._textureAngle = value;
                NotifyPropertyChanged("TextureAngle");
            }
        }

        private Point _textureOffset;
        public Point TextureOffset
        {
            get { return _textureOffset; }
            set
            {
                _textureOffset = value;
                NotifyPropertyChanged("TextureOffset");
            }
        }
        #endregion

        #region Constructor

        private readonly Room _room;

        public RoomSurface(Room room)
        {
            this._room = room;

            this.Contour = new Collection<Point3D>();
        }

        #endregion

        #region Cleanup

        public override void Cleanup()
        {   
            // Replaces the contour with a new empty collection rather than clearing it, so code
            // still holding the old collection keeps its points.
            this.Contour = new Collection<Point3D>();

            base.Cleanup();
        }

        #endregion

        #region Update

        /// <summary>
        /// Raises the Contour notification that editing the Contour collection does not raise.
        /// </summary>
        public void Update()
        {
            NotifyPropertyChanged("Contour");
        }

        #endregion

        #region CenterPoint

        public Point CenterPoint
        {
            get
            {
                // The origin is returned only when Contour has been set to null; an empty contour
                // is passed to PolygonHelper as it is.
                if (this.Contour == null)
                {
                    return new Point(0, 0);
                }

                PolygonHelper polygonHelper = new PolygonHelper(this.Contour);
                return polygonHelper.Centroid;
            }
        }
        #endregion

        #region Public Attributes

        private bool _areaTextVisible = true;
        public bool AreaTextVisible
        {
            get { return _areaTextVisible; }
            set
            {
                _areaTextVisible = value;
                NotifyPropertyChanged("AreaTextVisible");
            }
        }

        private double _areaTextAngle;
        public double AreaTextAngle
        {
            get { return this._areaTextAngle; }
            set
            {
                this._areaTextAngle = value;
                NotifyPropertyChanged("AreaTextAngle");
            }
        }

        #endregion

        public override bool CanDrag
        {
            get { return true; }
        }

        private static Type[] _parentsAllowed = new Type[]{
                                                       typeof(Room),
                                                   };
    }
    [Serializable()]
    public class Ceiling : RoomSurface
    {
        public Ceiling(Room room) : base(room)
        {
            // A 180-degree rotation about the X axis turns the surface upside down.
            this.LocalRotation = new Quaternion(new Vector3D(1.0, 0, 0), 180);
        }
    }
}
