/*
 * Default IMouseHandle whose mouse callbacks all do nothing, so subclasses override only the
 * events they need. It also defines an attached property that links a handler to a dependency
 * object, registered with Drawing as its owner type. GetMouseHandle returns null for an object
 * with no handler set.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace BelleLix.HomePresenter2D.Tools {
	public abstract class MouseHandleBase : IMouseHandle {
		public static readonly DependencyProperty MouseHandleProperty =
			DependencyProperty.RegisterAttached("MouseHandle", typeof(IMouseHandle), typeof(System.Windows.Media.Drawing), new PropertyMetadata(null));
		public static IMouseHandle GetMouseHandle(DependencyObject target) {
			return (IMouseHandle)target.GetValue(MouseHandleProperty);
		}
		public static void SetMouseHandle(DependencyObject target, IMouseHandle value) {
			target.SetValue(MouseHandleProperty, value);
		}

		/// <summary>
		/// The Drawing this handler works on. Each subclass supplies it.
		/// </summary>
		public abstract System.Windows.Media.Drawing Group { get; }

		public virtual void MouseDown(MouseButtonEventArgs e) {
		}

		public virtual void MouseMove(MouseEventArgs e) {
		}

		public virtual void MouseUp(MouseButtonEventArgs e) {
		}

		public virtual void MouseEnter() {
		}

		public virtual void MouseLeave() {
		}
	}
}
