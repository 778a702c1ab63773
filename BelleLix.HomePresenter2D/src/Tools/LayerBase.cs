/*
 * Base for drawing layers kept in a shared VisualCollection. AddLayer redraws a layer that is
 * already present. Otherwise it inserts a BackgroundLayer at index 0 and a GridLayer at index 1,
 * so the grid sits above the background. It inserts no other layer type. Both methods do nothing
 * while Owner is null.
 */
using System.Linq;
using System.Windows.Media;

namespace BelleLix.HomePresenter2D.Tools {
	public abstract class LayerBase : DrawingVisual {
		public VisualCollection Owner { get; set; }

		public abstract void Draw();

		protected void AddLayer() {
			if (Owner == null) {
				return;
			}

			if (Owner.Contains(this)) {
				Draw();
				return;
			}

			if (this is BackgroundLayer) {
				Owner.Insert(0, this);
				return;
			}

			if (this is GridLayer) {
				Owner.Insert(1, this);
			}
		}

		protected void RemoveLayer() {
			if (Owner != null) {
				Owner.Remove(this);
			}
		}
	}
}
