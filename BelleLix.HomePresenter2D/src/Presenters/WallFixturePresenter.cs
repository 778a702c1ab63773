/*
 * Presents a wall fixture by replacing its body transform. The new transform moves version-0
 * models by -0.12 in Y, stretches the model along X to the fixture's actual length and mirrors it
 * along X when FlipY is set. It is applied at first draw and whenever the base asks for a
 * transform update.
 */
using System.Windows;
using System.Windows.Media;
using BelleLix.HomeModel;
using BelleLix.HomePresenter2D.Tools;
using BelleLix.MathEx;

namespace BelleLix.HomePresenter2D.Presenters
{
    [HomeObject(typeof(WallFixture))]
    public class WallFixturePresenter : HomeProductPresenter
    {
        private readonly WallFixture _wf;
        public WallFixturePresenter(HomeObject homeObject, HomeViewport hv) : base(homeObject, hv)
        {
            _wf = (WallFixture) homeObject;
            MouseHandle = null;
        }

        protected override void InitialUpdateContentCore()
        {
            base.InitialUpdateContentCore();
            UpdateTransform();
        }

        /// <summary>
        /// Replaces the base body transform with the one built in UpdateTransform, so a change of
        /// length or flip is redrawn.
        /// </summary>
        protected override void UpdateTransformCore()
        {
            UpdateTransform();
        }

        private void UpdateTransform()
        {
            var tfGroup = new TransformGroup();
            // The transforms in the group apply in order: shift, then length scale, then flip.
            var version = _wf.Product.ProductModel.Metadata.Version;
            if (version == 0)
            {
                // 置中
                var t = new TranslateTransform(0, -0.12);
                tfGroup.Children.Add(t);
            }

            // ActualLength 0.9 with XScaling 0.6 gives a ratio of 1.5; a zero length keeps the
            // model's own width.
            var xratio = _wf.ActualLength.EqualsZero() ? 1 : _wf.ActualLength/_wf.Product.ProductModel.Metadata.XScaling;
            var scale = new ScaleTransform(xratio, 1);
            tfGroup.Children.Add(scale);
            // FlipY negates X, not Y, mirroring the fixture across its vertical axis.
            var flipScale = new ScaleTransform(_wf.FlipY ? -1 : 1, 1);
            tfGroup.Children.Add(flipScale);

            BodyGroup.Transform = tfGroup;
        }
    }
}
