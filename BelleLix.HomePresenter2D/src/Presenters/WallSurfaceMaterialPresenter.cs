/*
 * Registers a 2D presenter for wall surface materials through the HomeObject attribute. It keeps
 * the typed model object and adds no content in its initial update.
 */
using System.Windows.Media.Media3D;
using BelleLix.HomeModel;
using BelleLix.HomePresenter2D.Tools;

namespace BelleLix.HomePresenter2D.Presenters {
	[HomeObject(typeof(WallSurfaceMaterial))]
	public class WallSurfaceMaterialPresenter : HomeObjectPresenter {
		private readonly WallSurfaceMaterial _wallSurfMaterial;

		public WallSurfaceMaterialPresenter(HomeObject homeObject, HomeViewport hv)
			: base(homeObject, hv) {
			_wallSurfMaterial = (WallSurfaceMaterial)homeObject;
		}

		#region Private

		protected override void InitialUpdateContentCore() {
		}

		#endregion

	}
}
