/*
 * Places a wall fixture's product model in 3D. The initial transform replaces the base class's
 * first step with a translation of minus the bounds' Z along Y. When the parent is a WallSurface,
 * the full transform is built in this order: scaling about the bounds' Z height, an axis flip, a
 * -90° rotation about X, and then the initial transform. Version-0 models also get an extra Y
 * offset and a Y mirror. Presenters with any other parent use the base behavior.
 */
using System.Windows.Media;
using System.Windows.Media.Media3D;
using BelleLix.HomeModel;
using BelleLix.HomePresenter3D.Presenters;
using BelleLix.HomePresenter3D.Tools;
using BelleLix.MathEx;

namespace BelleLix.HomePresenter3D
{
    [HomeObject(typeof (WallFixture))]
    public class WallFixturePresenter : HomeProductPresenter
    {
        public WallFixturePresenter(HomeObject homeObject)
            : base(homeObject)
        {
        }

        protected override void InitialUpdateTransform()
        {
            base.InitialUpdateTransform();
            //remove the original translation done in the base method
            //because for wall fixtures the translation should be on local original z axis
            InitialTransform.Children.RemoveAt(0);

            // Inserting at index 0 keeps this translation ahead of the remaining initial steps.
            // For example, a bounds Z of 0.1 moves the model by -0.1 on Y.
            var t = new TranslateTransform3D(0, -HomeObject.Bounds.Z, 0);
            InitialTransform.Children.Insert(0, t);
        }

        protected override void UpdateTransformCore()
        {
            if (HomeObject.Parent is WallSurface)
            {
                var group = new Transform3DGroup();
                var ver = HomeProduct.Product.ProductModel.Metadata.Version;

                // Only models with metadata version 0 get the fixed -0.12 shift on Y, and it is
                // applied before any scaling.
                if (ver == 0)
                {
                    var offsetTrans = new TranslateTransform3D(0, -0.12, 0);
                    group.Children.Add(offsetTrans);
                }
                // Each axis divides the actual size by the model's scaling metadata and falls back
                // to 1 when the actual size is zero. For example, ActualLength 2 with XScaling 0.5
                // gives sx 4.
                var sx = HomeProduct.ActualLength.EqualsZero()
                             ? 1
                             : HomeProduct.ActualLength/HomeProduct.Product.ProductModel.Metadata.XScaling;
                var sy = HomeProduct.ActualWidth.EqualsZero()
                             ? 1
                             : HomeProduct.ActualWidth/HomeProduct.Product.ProductModel.Metadata.YScaling;
                var sz = HomeProduct.ActualHeight.EqualsZero()
                             ? 1
                             : HomeProduct.ActualHeight/HomeProduct.Product.ProductModel.Metadata.ZScaling;


                // Scaling is centred at (0, 0, Bounds.Z), so that point stays fixed while the
                // model resizes.
                var scale = new ScaleTransform3D(sx, sy, sz, 0, 0, HomeProduct.Bounds.Z);
                group.Children.Add(scale);

                var yScale = ver > 0 ? 1 : -1;
                // FlipY mirrors the x axis; yScale is -1 only for version 0 or lower.
                var flip = new ScaleTransform3D(HomeProduct.FlipY ? -1 : 1, yScale, 1);

                group.Children.Add(flip);


                // Transform3DGroup applies its children in order, so this rotation acts on the
                // already scaled and flipped model.
                var rotation = new RotateTransform3D
                             {
                                 Rotation =
                                     new QuaternionRotation3D(new Quaternion(new Vector3D(1, 0, 0), -90))
                             };
                group.Children.Add(rotation);

                // InitialTransform is added last, so its translation and other steps act on the
                // rotated model.
                group.Children.Add(InitialTransform);

                Visual3D.Transform = group;
            }
            else
                base.UpdateTransformCore();
        }
    }
}
