// Stand-in for the commercial ribbon buttons and commands, which are not served; written from their
// callers (BelleLix MainCommands, MainWindow; BelleLix.HomePopup HomeTextCommands,
// HomeTextPopup). Built on WPF's own ToggleButton and RoutedUICommand.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace DevComponents.WpfRibbon
{
    /// <summary>
    /// What a ribbon button hands its command as parameter, so that CanExecute handlers can show
    /// the command's state on the button.
    /// </summary>
    public interface IButtonCommandParameter
    {
        bool IsChecked { set; }
        bool ValueChanged { set; }
    }

    /// <summary>
    /// A routed UI command with the image its ribbon buttons show. Images are paths of resources
    /// in the application's assembly, e.g. "Images/Save32.png"; the second one is the small image.
    /// </summary>
    public class ButtonDropDownCommand : RoutedUICommand
    {
        public ButtonDropDownCommand(string text, string name, Type ownerType)
            : this(text, name, null, null, ownerType)
        {
        }

        public ButtonDropDownCommand(string text, string name, string image, Type ownerType)
            : this(text, name, image, null, ownerType)
        {
        }

        public ButtonDropDownCommand(string text, string name, string image, string smallImage, Type ownerType)
            : base(text, name, ownerType)
        {
            RibbonCommandManager.Connect(this, new ButtonDropDownCommandExtender(text, image, smallImage));
        }
    }

    /// <summary>
    /// The text and images a ribbon button shows for a command (see RibbonCommandManager.Connect).
    /// </summary>
    public class ButtonDropDownCommandExtender
    {
        public ButtonDropDownCommandExtender(string text, string image)
            : this(text, image, null)
        {
        }

        public ButtonDropDownCommandExtender(string text, string image, string smallImage)
        {
            Text = text;
            Image = image;
            SmallImage = smallImage;
        }

        public string Text { get; private set; }
        public string Image { get; private set; }
        public string SmallImage { get; private set; }
    }

    public static class RibbonCommandManager
    {
        private static readonly Dictionary<RoutedUICommand, ButtonDropDownCommandExtender> Extenders =
            new Dictionary<RoutedUICommand, ButtonDropDownCommandExtender>();

        /// <summary>
        /// Gives a command (e.g. ApplicationCommands.Open) the text and images of the extender.
        /// </summary>
        public static void Connect(RoutedUICommand command, ButtonDropDownCommandExtender extender)
        {
            command.Text = extender.Text;
            Extenders[command] = extender;
        }

        internal static ButtonDropDownCommandExtender GetExtender(RoutedUICommand command)
        {
            ButtonDropDownCommandExtender extender;
            Extenders.TryGetValue(command, out extender);
            return extender;
        }
    }

    /// <summary>
    /// A ribbon button. It shows its command's image and text, hands itself to the command as
    /// the IButtonCommandParameter, and shows the checked state the command's CanExecute sets.
    /// </summary>
    public class ButtonDropDown : ToggleButton, IButtonCommandParameter
    {
        public ButtonDropDown()
        {
            CommandParameter = this;
            Margin = new Thickness(1);
            Loaded += ButtonDropDown_Loaded;
        }

        bool IButtonCommandParameter.IsChecked
        {
            set { IsChecked = value; }
        }

        public bool ValueChanged { get; set; }

        /// <summary>
        /// Only the command's CanExecute sets the checked state; a click does not toggle it.
        /// </summary>
        protected override void OnToggle()
        {
        }

        // Built on first show, after the window has connected its commands.
        private void ButtonDropDown_Loaded(object sender, RoutedEventArgs e)
        {
            var command = Command as RoutedUICommand;
            if (Content != null || command == null)
                return;
            var panel = new StackPanel();
            var extender = RibbonCommandManager.GetExtender(command);
            var image = extender == null ? null : LoadImage(extender.Image ?? extender.SmallImage);
            if (image != null)
                panel.Children.Add(new Image { Source = image, Width = 32, Height = 32 });
            panel.Children.Add(new TextBlock { Text = command.Text, HorizontalAlignment = HorizontalAlignment.Center });
            Content = panel;
            ToolTip = command.Text;
        }

        private static ImageSource LoadImage(string path)
        {
            if (string.IsNullOrEmpty(path))
                return null;
            try
            {
                return new BitmapImage(new Uri("pack://application:,,,/" + path.TrimStart('/')));
            }
            catch (Exception)
            {
                // A missing image leaves the button with its text only.
                return null;
            }
        }
    }
}
