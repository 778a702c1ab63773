/*
 * A draw mode that adds nothing, so each event gets the DrawModeBase default handling.
 */
namespace BelleLix.HomePresenter2D.DrawModes {
	internal sealed class NullDrawMode:DrawModeBase {
		public NullDrawMode(HomeViewport hv)
			: base(hv) {
		}
	}
}
