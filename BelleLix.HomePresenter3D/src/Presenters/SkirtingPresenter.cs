/*
 * Shows a skirting in 3D: the initial update picks a brush from the skirting's colour or its
 * material's image, and later updates either restyle the kept model or fetch a new skirting mesh
 * from the parent wall surface and wrap it with that brush.
 */
using System.Windows.Media;
using System.Windows.Media.Media3D;
using BelleLix.HomeModel;
using BelleLix.HomePresenter3D.Tools;

namespace BelleLix.HomePresenter3D.Presenters
{
	[HomeObject(typeof(Skirting))]
	public class SkirtingPresenter : HomeObjectPresenter
	{
		private GeometryModel3D _model = null;
		private MeshGeometry3D _mesh = null;
		private readonly Skirting _skirting;

		private Brush _brush;

		public SkirtingPresenter(HomeObject homeObject)
			: base(homeObject)
		{
			_skirting = (Skirting)homeObject;
		}

		protected override void InitialUpdateContentCore()
		{
			_brush = new SolidColorBrush(_skirting.Color);

			if (_skirting.Material != null)
			{
				ImageBrush iImg = GetSurfaceMaterialBrush();

				// A material that yields no image brush leaves the colour brush in place.
				if (iImg == null)
					return;

				_brush = iImg;
			}
		}

		protected override void UpdateContentCore(string hint)
		{
			ImageBrush iImg;

			// Material and Color only swap the material on the model from an earlier full update, if
			// any; with no material, or none with an image brush, the colour comes back. Other hints
			// rebuild the mesh. No area is reported here.
			switch (hint)
			{
				case "Material":
					iImg = GetSurfaceMaterialBrush();
					_brush = iImg != null ? (Brush)iImg : new SolidColorBrush(_skirting.Color);
					if (_model != null)
						_model.Material = new DiffuseMaterial(_brush);
					return;
				case "Color":
					_brush = new SolidColorBrush(_skirting.Color);
					if (_model != null)
						_model.Material = new DiffuseMaterial(_brush);
					return;
			}

			// A full rebuild needs the parent to be a WallSurfacePresenter, which passes the
			// request on to its wall presenter.
			WallSurfacePresenter wp = (WallSurfacePresenter)Parent;

			_mesh = wp.PopulateSkirtingMesh();

			// With no skirting mesh, nothing is shown for this skirting.
			if (_mesh == null)
			{
				Content.Content = null;
				return;
			}

			_model = new GeometryModel3D(_mesh, new DiffuseMaterial(_brush));

			if (_brush != null)
			{
				_model.Material = new DiffuseMaterial(_brush);
			}

			Content.Content = _model;
		}

		private ImageBrush GetSurfaceMaterialBrush()
		{
			if (_skirting.Material == null)
				return null;

			// A texture comes only from the "standard" 2D model of the material taken as a
			// HomeProduct, and only when that model is a GeometryDrawing painted with an
			// ImageBrush.
			GeometryDrawing drawing =
				(_skirting.Material as HomeProduct).Product.ProductModel.Models2D["standard"] as GeometryDrawing;

			if (drawing == null)
				return null;

			ImageBrush bgBrush = drawing.Brush as ImageBrush;

			if (bgBrush == null)
				return null;

			// Tiling makes the image repeat across the mesh rather than stretch once over it, with
			// the viewport given in absolute units.
			bgBrush.TileMode = TileMode.Tile;

			bgBrush.ViewportUnits = BrushMappingMode.Absolute;

			return bgBrush;
		}
	}
}
