/*
 * Turns a catalogue product, found by id through ProductManager, into a placeable home object with
 * 3D and 2D bounds, user-set sizes and an optional Jint script taken from the product metadata.
 * The constructor caches the model's bounds and its default scaling, subscribes to the product's
 * PropertyChanged and runs the script. After loading, the non-serialized product and script are
 * rebuilt from the saved id. ActualLength, ActualWidth and ActualHeight rescale the cached bounds
 * around their centre to give ActualBounds and ActualBounds2D. HomeMaterial is a product placed on
 * surfaces; it can report its area from the parent surface.
 */
using System;
using System.Windows;
using System.Windows.Media.Media3D;
using BelleLix.DesignFileIO;
using System.ComponentModel;
using Jint;
using BelleLix.Utilities;
using System.Runtime.Serialization;
using BelleLix.MathEx;
using BelleLix.Utilities.Serialization;
using BelleLix.ProductModelPackager;
using System.Windows.Media;
using DeprecatedAttribute = BelleLix.Utilities.Serialization.DeprecatedPropertiesAttribute;

namespace BelleLix.HomeModel
{
    [Serializable]
    [ProductClassPath("/Product")]
    public class HomeProduct : HandledHomeObject
    {
        /// <summary>
        /// The id is the only serialized link to the product; the Product instance itself is marked
        /// non-serialized and is looked up again in OnDeserialized.
        /// </summary>
        private readonly int _productId;

        [NonSerialized()]
        private Product _product;

        /// <summary>
        /// Serialized copy of the product's URL, rewritten by Product_PropertyChanged whenever the
        /// product raises a ProductUrl change.
        /// </summary>
        private string _productUrl;

        /// <summary>
        /// The script engine isn't serialized; InitModelScript rebuilds it both after construction
        /// and after deserialization.
        /// </summary>
        [NonSerialized()]
        private Engine _modelScript;

        private bool _flipX;

        private bool _flipY;
        
        public int ProductId
        {
            get { return _productId; }
        }

        public Product Product
        {
            get { return _product; }
        }

        [CLSCompliant(false)]
        public Engine ModelScript
        {
            get { return _modelScript; }
        }

        /// <summary>
        /// Creates a fresh engine on every call, even when there is no script to run. The script
        /// runs only when the product, its model and a metadata script are all present, and it sees
        /// this object under the name HomeProduct. Any exception raised while binding or running
        /// the script is caught and discarded, so the engine keeps whatever state it reached before
        /// the failure.
        /// </summary>
        private void InitModelScript()
        {
            _modelScript = new Engine();
            if (Product != null && Product.ProductModel != null && Product.ProductModel.Metadata.ModelScript != null)
            {
                try
                {
                    _modelScript.SetValue("HomeProduct", this);
                    _modelScript.Execute(Product.ProductModel.Metadata.ModelScript);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Throws InvalidOperationException when the catalogue has no product for the id. It
        /// returns early when the product has no model, no 3D model, or a null "standard" 2D
        /// drawing. That early exit happens before the actual sizes are set, events are bound or
        /// the script runs, so such an object keeps zero actual sizes and a null ModelScript.
        /// </summary>
        public HomeProduct(int productId)
            : base()
        {
            this._productId = productId;

            Product product = ProductManager.GetProduct(productId);
            if (product == null)
            {
                throw new InvalidOperationException();
            }
            _product = product;

            ProductModel productModel = Product.ProductModel;
            if (productModel == null)
            {
                return;
            }

            Model3DGroup model3DGroup = productModel.Model3D;
            if (model3DGroup == null)
            {
                return;
            }
            // Unscaled 3D box of the model; ActualBounds and ActualBounds2D derive their sizes
            // from it.
            _bounds = model3DGroup.Bounds;

            if (productModel.Models2D.ContainsKey("standard"))
            {
                Drawing standardModel2D = productModel.Models2D["standard"];
                if (standardModel2D == null)
                {
                    return;
                }
                _bounds2D = standardModel2D.Bounds;
            }
            else
            {
                // Without a "standard" drawing, the 2D footprint is the X/Y projection of the 3D
                // bounds. Example: a box at (-1, -0.5, 0) with size 2×1×0.8 gives Rect(-1, -0.5,
                // 2, 1).
                _bounds2D = new Rect(_bounds.Location.X, _bounds.Location.Y, _bounds.SizeX, _bounds.SizeY);
            }

            // The starting actual sizes equal the metadata scalings, so each scale factor in
            // ActualBounds starts at exactly 1.
            ActualLength = product.ProductModel.Metadata.XScaling;
            ActualWidth = product.ProductModel.Metadata.YScaling;
            ActualHeight = product.ProductModel.Metadata.ZScaling;

            this.BindEvents();

            InitModelScript();
        }


        /// <summary>
        /// Every call adds one more handler to the product's event; this class never removes it.
        /// </summary>
        private void BindEvents()
        {
            Product.PropertyChanged += new PropertyChangedEventHandler(Product_PropertyChanged);
        }

        /// <summary>
        /// Deserialization restores only serialized fields; the product, script and PropertyChanged
        /// handler must be reattached here. An id no longer in the catalogue leaves the product null
        /// and binds no handler; a product without a model runs no script.
        /// </summary>
        [OnDeserialized()]
        private void OnDeserialized(StreamingContext streamingContext)
        {
             _product = ProductManager.GetProduct(_productId);
             InitModelScript();
             if (_product != null)
             {
                 this.BindEvents();
             }
        }

        /// <summary>
        /// ProductUrl changes are copied into the serialized field, and ProductModel changes are
        /// re-raised as this object's own ProductModel notification. All other property names are
        /// ignored.
        /// </summary>
        void Product_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ProductUrl")
            {
                this._productUrl = Product.ProductUrl;
            }
            else if (e.PropertyName == "ProductModel")
            {
                NotifyPropertyChanged("ProductModel");
            }
        }

        public bool FlipX
        {
            get { return _flipX; }
            set
            {
                this._flipX = value;
                NotifyPropertyChanged("FlipX");
            }
        }

        public bool FlipY
        {
            get { return _flipY; }
            set
            {
                this._flipY = value;
                NotifyPropertyChanged("FlipY");
            }
        }

        public bool WrongMarker
        {
            get { return (Parent is TemporaryContainer); }
        }

        /// <summary>
        /// For a product nested in another product, elevation is measured from the parent's placing
        /// plane. The getter subtracts the parent's metadata PlaneZ, or the parent's 3D bounds
        /// height when PlaneZ is zero, and the setter adds the same amount back, so get and set
        /// round-trip. Example: PlaneZ 0, parent height 0.75 and a stored elevation of 1.0 give a
        /// getter value of 0.25; setting 0.25 stores 1.0. With any other parent, or with missing
        /// metadata, the value passes through unchanged.
        /// </summary>
        public override double Elevation
        {
            get
            {
                HomeProduct parent = Parent as HomeProduct;
                if (parent != null
                    && parent.Product != null
                    && parent.Product.ProductModel != null
                    && parent.Product.ProductModel.Metadata != null)
                {
                    Double z = (parent.Product.ProductModel.Metadata.PlaneZ);
                    if (z.EqualsZero())
                    {
                        z = (parent.Bounds.SizeZ);
                    }
                    return (base.Elevation - z);
                }
                return base.Elevation;
            }
            set
            {
                double actualZ = value;
                HomeProduct parent = Parent as HomeProduct;
                if (parent != null
                    && parent.Product != null
                    && parent.Product.ProductModel != null
                    && parent.Product.ProductModel.Metadata != null)
                {
                    Double z = (parent.Product.ProductModel.Metadata.PlaneZ);
                    if (z.EqualsZero())
                    {
                        z = (parent.Bounds.SizeZ);
                    }
                    actualZ += z;
                }
                base.Elevation = actualZ;
            }
        }

        public override bool CanDrag
        {
            get { return true; }
        }

        private double _actualLength;
        /// <summary>
        /// Like the width and height setters, this raises ActualBounds as well, because that value
        /// is computed from it. Nothing is validated; zero means "use scale 1" in ActualBounds.
        /// </summary>
        public double ActualLength
        {
            get { return _actualLength; }
            set
            {
                _actualLength = value;
                NotifyPropertyChanged("ActualLength");
                NotifyPropertyChanged("ActualBounds");
            }
        }

        private double _actualWidth;
        public double ActualWidth
        {
            get { return _actualWidth; }
            set
            {
                _actualWidth = value;
                NotifyPropertyChanged("ActualWidth");
                NotifyPropertyChanged("ActualBounds");
            }
        }

        private double _actualHeight;
        public double ActualHeight
        {
            get { return _actualHeight; }
            set
            {
                _actualHeight = value;
                NotifyPropertyChanged("ActualHeight");
                NotifyPropertyChanged("ActualBounds");
            }
        }

        /// <summary>
        /// Each axis is scaled by actual size divided by metadata scaling, or by 1 when the actual
        /// size is zero. X and Y are resized around the model's centre, while Z keeps its base and
        /// grows upward. Example: X = -1, SizeX = 2, XScaling 2 and ActualLength 3 give scale 1.5
        /// and sizeX 3, so the new X is -1 + 1 - 1.5 = -1.5. Requires a non-null Product with a
        /// model and metadata.
        /// </summary>
        public Rect3D ActualBounds
        {
            get
            {
                double scaleX = MathEx.doubleEx.EqualsZero(ActualLength) ? 1 : (ActualLength / Product.ProductModel.Metadata.XScaling);
                double scaleY = MathEx.doubleEx.EqualsZero(ActualWidth) ? 1 : (ActualWidth / Product.ProductModel.Metadata.YScaling);
                double scaleZ = MathEx.doubleEx.EqualsZero(ActualHeight) ? 1 : (ActualHeight / Product.ProductModel.Metadata.ZScaling);

                double sizeX, sizeY, sizeZ;
                sizeX = _bounds.Size.X * scaleX;
                sizeY = _bounds.Size.Y * scaleY;
                sizeZ = _bounds.Size.Z * scaleZ;

                Rect3D bounds = new Rect3D(_bounds.X + _bounds.SizeX / 2 - sizeX / 2, _bounds.Y + _bounds.SizeY / 2 - sizeY / 2, _bounds.Z, sizeX, sizeY, sizeZ);

                return bounds;
            }
        }

        /// <summary>
        /// Uses the same X/Y factors but multiplies the 3D size (_bounds), not the drawing's size,
        /// and then centres the result on the centre of _bounds2D. As a result the footprint's size
        /// follows the 3D model while its position follows the 2D drawing.
        /// </summary>
        public Rect ActualBounds2D
        {
            get
            {
                double scaleX = MathEx.doubleEx.EqualsZero(ActualLength) ? 1 : (ActualLength / Product.ProductModel.Metadata.XScaling);
                double scaleY = MathEx.doubleEx.EqualsZero(ActualWidth) ? 1 : (ActualWidth / Product.ProductModel.Metadata.YScaling);

                double sizeX, sizeY;
                sizeX = _bounds.Size.X * scaleX;
                sizeY = _bounds.Size.Y * scaleY;

                Rect bounds2D = new Rect(_bounds2D.X + _bounds2D.Size.Width / 2 - sizeX / 2,
                                            _bounds2D.Y + _bounds2D.Size.Height / 2 - sizeY / 2,
                                            sizeX,
                                            sizeY);
                return bounds2D;
            }
        }

        private static Type[] _parentsAllowed = new Type[]
                                                    {
                                                        typeof (RoomSurface),
                                                        typeof (HomeProduct),
                                                        typeof(TemporaryContainer),
                                                    };
    }

    [Serializable()]
    [ProductClassPath("/Product/HomeMaterial")]
    public class HomeMaterial : HomeProduct
    {

        public HomeMaterial(int productId)
            : base(productId)
        {
        }

        /// <summary>
        /// Materials never take part in hit testing.
        /// </summary>
        public override bool IsHitTestVisible
        {
            get { return false; }
        }

        private double _materialArea;

        /// <summary>
        /// When the parent is a RoomSurface, the area is read live from that surface and any value
        /// set here is ignored. Otherwise the stored value is returned. Example: on a floor whose
        /// Area is 12.5, the getter returns 12.5 even after MaterialArea = 3.
        /// </summary>
        public double MaterialArea
        {
            get
            {
                if (Parent is RoomSurface)
                    return (Parent as RoomSurface).Area;
                else
                    return _materialArea;
            }
            set { _materialArea = value; }
        }

        /// <summary>
        /// Raises the "Mesh" property-changed notification on request; nothing else in this class
        /// raises it.
        /// </summary>
        public void MeshPropertyChanged()
        {
            NotifyPropertyChanged("Mesh");
        }

        private static Type[] _parentsAllowed = new Type[]
                                                    {
                                                        typeof (WallSurface),
                                                        typeof (Skirting),
                                                        typeof (RoomSurface),
                                                        typeof (TemporaryContainer),
                                                    };
    }
}
