/*
 * Shows a wall surface's wallpaper material as a 3D model built on the geometry of its parent
 * wall. The constructor resolves the parent wall surface, its wall and their 3D presenters, unless
 * the parent is a temporary container. The initial update checks that the product's "standard" 2D
 * model is a GeometryDrawing with a RectangleGeometry and keeps a copy of its image brush. Each
 * later update asks the wall presenter for this surface's mesh and wraps it in a diffuse material
 * using that brush. The brush is then tiled and shifted and rotated by the surface's texture
 * settings.
 */
using System.Windows.Media.Media3D;
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using BelleLix.HomeModel;
using BelleLix.HomePopup.ViewModels;
using BelleLix.HomePresenter3D.Tools;
using BelleLix.MathEx;
using BelleLix.ProductModelPackager;
using BelleLix.Utilities;

namespace BelleLix.HomePresenter3D.Presenters
{
    /// <summary>
    /// WallSurfaceMaterialの見た目を制御する、Presenter。
    /// WallSurfaceMaterialを3Dで見えるようにする担当。
    /// </summary>
    /// <remarks>
    /// WallSurfaceMaterialは、壁面に貼る壁紙をモデルにしたWallSurfaceの子で、WallSurfaceの座標をそのまま使うため、
    /// WallPresenter.PopulateMeshに、引数としてWallSurfacePresenterを渡し、ここで生成したMeshをもらいます。
    /// 
    /// このPresenterにおいて、_wallSurfMaterialや_wall、_wallSurfなどは、解像度が高くなった場合、3D描画時に平行四辺形に
    /// なる可能性があるため、利用を避けてください。（いやなら編集してもいいけど、悪循環になります）
    /// 
    /// </remarks>
    [HomeObject(typeof(WallSurfaceMaterial))]
    public class WallSurfaceMaterialPresenter : HomeObjectPresenter
    {
        private GeometryModel3D _model;
        private MeshGeometry3D _mesh;
        private WallSurfaceMaterial _wallSurfMaterial;
        private WallSurface _wallSurf;
        private WallSurfacePresenter _wallSurfPresenter;
        private Wall _wall;
        private WallPresenter _wallPresenter;
        private ImageBrush _ib;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public WallSurfaceMaterialPresenter(HomeObject homeObject)
            : base(homeObject)
        {
            _wallSurfMaterial = (WallSurfaceMaterial)_object;

            // When the parent is a temporary container, all parent fields stay null, so every
            // later UpdateContentCore returns at the _wallPresenter check.
            if (_wallSurfMaterial.Parent is TemporaryContainer)
            {
                // 家具のドラッグ移動時に生成される一時オブジェクトなので、
                // ↓のコードは実行しない。(実行しても意味がないので）
                return;
            }

            _wallSurf = _wallSurfMaterial.Parent as WallSurface;
            // Each model object reaches its presenter through its "Presenter3D" extension.
            _wallSurfPresenter = (WallSurfacePresenter)_wallSurf.GetExtension("Presenter3D");
            _wall = _wallSurf.Parent as Wall;
            _wallPresenter = (WallPresenter)_wall.GetExtension("Presenter3D");
        }

        protected override void InitialUpdateContentCore()
        {
            var d = _wallSurfMaterial.Product.ProductModel.Models2D["standard"] as GeometryDrawing;

            if (d == null)
            {
                throw new InvalidOperationException("model2d is not GeometryDrawing");
            }

            var rect = d.Geometry as RectangleGeometry;

            if (rect == null)
            {
                throw new InvalidOperationException("model2d.Geometry is not RectangleGeometry");
            }

            // brushは新しい物がはいてきているかもしれないから念の為、やりなおし
            // The product's brush is shared by every surface using it, so each presenter places its
            // own copy.
            _ib = (d.Brush as ImageBrush)?.Clone();
        }

        protected override void UpdateContentCore(string hint)
        {
            // Updates hinted "Room" leave the current content as it is.
            if (hint == "Room")
            {
                return;
            }
            if (_wallPresenter == null)
            {
                // _wallSurfMaterialerが親部材からremoveされても、3dObject.contentに設定は残るようにしておいてね！
                return;
            }

            // The wall presenter builds the mesh from the surface presenter, so the material
            // follows the wall's own geometry.
            _mesh = _wallPresenter.PopulateMesh(_wallSurfPresenter);

            if (_mesh == null)
            {
                // _wallSurfMaterialerが親部材からremoveされると、mesh がnullになるので、
                // 壁面材は表示されないようにする。
                // 本当は3DObjectを作らないようにするか、Presenterを非スレーブ（スレーブじゃない意味でスレーブ、オモシロー）にして止めたいのだけど
                // たぶん無理なので、無理やり。
                this.Content.Content = null;
                return;
            }

            // Each update builds a new model, which replaces the previous one in Content.
            _model = new GeometryModel3D(_mesh, new DiffuseMaterial(_ib));
            this.Content.Content = _model;

            // A product brush that is not an image brush leaves _ib null: nothing to tile or place.
            if (_ib == null)
            {
                return;
            }

            // UVMappingの設定 ////////////////////////

            // 壁紙の部材は、常に縦横比そのままで表示するようにする。
            _ib.TileMode = TileMode.Tile;
            // Absolute units tie the tile viewport to texture coordinates rather than to the
            // mesh's bounding box.
            _ib.ViewportUnits = BrushMappingMode.Absolute;

            // 貼る位置を調整するようにする。
            var tg = new TransformGroup();
            // The group applies the translation first and then rotates about the origin. For
            // example, an offset of (10,0) with an angle of 90 ends up at (0,10).
            tg.Children.Add(new TranslateTransform(_wallSurf.TextureOffset.X, _wallSurf.TextureOffset.Y));
            tg.Children.Add(new RotateTransform(_wallSurf.TextureAngle));
            _ib.Transform = tg;
        }


        public Size Size
        {
            // The size is read from the parent wall surface.
            get { return _wallSurf.Size; }
        }

    }
}
