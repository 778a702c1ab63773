/*
 * Base window for the editing popups: a borderless, transparent window that sizes itself to its
 * content and can be dragged by pressing the left mouse button anywhere on it. Setting
 * MasterControl makes that control the window's content. Two window-level handlers tie text boxes
 * to the view model in DataContext: focused typing marks it dirty, and Enter pushes a bound text
 * box's text into its source.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using BelleLix.HomePopup.ViewModels;

namespace BelleLix.HomePopup
{
    public class HomePopupWin : Window
    {
        public static readonly DependencyProperty
            MasterControlProperty = DependencyProperty.Register(
                "MasterControl",
                typeof(HomePopupMasterControl),
                typeof(HomePopupWin),
                new UIPropertyMetadata(null,
                    (d, e) =>
                    {
                        var win = (HomePopupWin)d;
                        var masterControl = (HomePopupMasterControl)e.NewValue;
                        win.Content = masterControl;
                    }));

        public HomePopupMasterControl MasterControl
        {
            get { return (HomePopupMasterControl)GetValue(MasterControlProperty); }
            set { SetValue(MasterControlProperty, value); }
        }

        public HomePopupWin()
        {
            SizeToContent = SizeToContent.WidthAndHeight;
            AllowsTransparency = true;
            WindowStyle = WindowStyle.None;
            Background = System.Windows.Media.Brushes.Transparent;
            ShowInTaskbar = false;
            MouseLeftButtonDown += (sender, e) => DragMove();
            // A typed field reaches the view model only when it loses focus. Typing already counts
            // as an edit, so OK is enabled at once; Enter (OK's key, which moves no focus) first
            // hands the field's text on.
            AddHandler(TextBoxBase.TextChangedEvent, new TextChangedEventHandler((sender, e) =>
            {
                var vm = DataContext as ViewModelBase;
                // Only edits in the focused element count, so text set through bindings or code,
                // such as the first fill of a field, leaves OK disabled.
                if (vm != null && ((UIElement)e.OriginalSource).IsKeyboardFocused)
                    vm.IsDirty = true;
            }));
            PreviewKeyDown += (sender, e) =>
            {
                var textBox = e.OriginalSource as TextBox;
                // A text box with no binding on Text yields null here, and Enter then pushes
                // nothing.
                var binding = textBox == null ? null : textBox.GetBindingExpression(TextBox.TextProperty);
                if (e.Key == Key.Enter && binding != null)
                    binding.UpdateSource();
            };
        }
    }
}
