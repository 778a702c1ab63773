using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using BelleLix.HomeModel;
using BelleLix.HomePresenter3D.Tools;
using BelleLix.MathEx;

namespace BelleLix.HomePresenter3D.Presenters
{
	[HomeObject(typeof(WallSurface))]
	public class WallSurfacePresenter : HomeObjectPresenter
	{
		public static readonly Material BackMaterial =
			new DiffuseMaterial(new SolidColorBrush(Color.FromArgb(127, 255, 0, 0)));

		private GeometryModel3D _model = null;
		private MeshGeometry3D _mesh = null;
		private readonly WallSurface _wallSurf;

		private Brush _brush;

		public WallSurfacePresenter(HomeObject homeObject)
			: base(homeObject)
		{
			_wallSurf = (WallSurface)homeObject;
		}

		/// <summary>
		/// Colour is the fallback; a material replaces it only when its standard drawing yields an
		/// image brush.
		/// </summary>
		protected override void InitialUpdateContentCore()
		{
			_brush = new SolidColorBrush(_wallSurf.Color);

			if (_wallSurf.Material != null)
			{
				ImageBrush iImg = GetSurfaceMaterialBrush();

				if (iImg == null)
					return;

				_brush = iImg;
			}
		}

		protected override void UpdateContentCore(string hint)
		{
			ImageBrush iImg;

			// Color only swaps the material on the model built by an earlier full update, if any. A
			// new material rebuilds the mesh too, so its area reaches the BOM; with no material, or
			// none with an image brush, the surface goes back to its colour. Any other hint except
			// Room rebuilds the mesh and its area.
			switch (hint)
			{
				case "Room":
					return;
				case "Material":
					iImg = GetSurfaceMaterialBrush();
					_brush = iImg != null ? (Brush)iImg : new SolidColorBrush(_wallSurf.Color);
					break;
				case "Color":
					_brush = new SolidColorBrush(_wallSurf.Color);
					if (_model != null)
						_model.Material = new DiffuseMaterial(_brush);
					return;
			}

			WallPresenter wp = (WallPresenter)Parent;

			_mesh = wp.PopulateMesh(this);

			if (_mesh == null)
			{
				// With no mesh nothing is shown, and the material area keeps its last value.
				Content.Content = null;
				return; 
			}

			Point3DCollection pcol = _mesh.Positions;

			Int32Collection icol = _mesh.TriangleIndices;

			// Area is the sum of the mesh triangles. For example, a 2 by 3 rectangle split into
			// two triangles gives 3 + 3 = 6. It is reported only when a material is set.
			double area = 0;

			for (int i = 0; i < icol.Count / 3; i++)
			{
				int offset1 = icol[i * 3];
				int offset2 = icol[i * 3 + 1];
				int offset3 = icol[i * 3 + 2];

				Point3D p1 = pcol[offset1];
				Point3D p2 = pcol[offset2];
				Point3D p3 = pcol[offset3];

				area += MathUtil.TriangleArea(p1, p2, p3);
			}

			_model = new GeometryModel3D(_mesh, new DiffuseMaterial(_brush));

			if (_brush != null)
			{
				_model.Material = new DiffuseMaterial(_brush);
			}

			Content.Content = _model;

			if (_wallSurf.Material != null)
			{
				_wallSurf.Material.MaterialArea = area;

				_wallSurf.Material.MeshPropertyChanged();
			}
		}

		public Size Size
		{
			get { return _wallSurf.Size; }
		}


		private ImageBrush GetSurfaceMaterialBrush()
		{
			if (_wallSurf.Material == null)
				return null;

			GeometryDrawing drawing =
				(_wallSurf.Material as HomeProduct).Product.ProductModel.Models2D["standard"] as GeometryDrawing;

			if (drawing == null)
				return null;

			ImageBrush bgBrush = drawing.Brush as ImageBrush;

			if (bgBrush == null)
				return null;

			// Tiling with absolute viewport units repeats the image instead of stretching it over
			// the surface. These settings go onto the product's own brush, so every surface using
			// that product shares them.
			bgBrush.TileMode = TileMode.Tile;

			bgBrush.ViewportUnits = BrushMappingMode.Absolute;

			return bgBrush;
		}

		/// <summary>
		/// Builds the skirting mesh for this wall surface.
		/// </summary>
		/// <returns>The skirting mesh.</returns>
		public MeshGeometry3D PopulateSkirtingMesh()
		{
			WallPresenter wp = (WallPresenter)Parent;

			return wp.PopulateSkirtingMesh(this);
		}
	}
}
