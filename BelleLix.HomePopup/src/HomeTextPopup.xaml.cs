/*
 * Builds a text object's editing window and binds the bold and italic commands to handlers that
 * toggle the view model's FontWeight and FontStyle. The CanExecute handlers always enable both
 * commands. When the command parameter is an IButtonCommandParameter, they also copy the current
 * bold or italic state into its IsChecked.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using DevComponents.WpfRibbon;
using BelleLix.HomeModel;
using BelleLix.HomePopup.ViewModels;

namespace BelleLix.HomePopup
{
  [HomeObject(typeof(HomeText))]
  public partial class HomeTextPopup
  {
    private readonly HomeText _homeText;
    private readonly HomeTextViewModel _vm;

    public HomeTextPopup(object dataContext, HomeObject homeObject)
    {
      InitializeComponent();
      _homeText = (HomeText) homeObject;

      _vm = new HomeTextViewModel(dataContext, _homeText, this);
      DataContext = _vm;

      // Register the current home object
      var tracker = dataContext as IHomeObjectTracker;
      tracker.CurrentHomeObject = _homeText;

      // Define run only commands
      CommandBindings.Add(new CommandBinding(HomeTextCommands.BoldText, FontWeightCommandExecute,
                                             CanExecuteFontWeightCommand));
      CommandBindings.Add(new CommandBinding(HomeTextCommands.ItalicText, FontStyleCommandExecute,
                                             CanExecuteFontStyleCommand));
    }

    private void FontWeightCommandExecute(object sender, ExecutedRoutedEventArgs e)
    {
      // Only exact Bold counts as bold, so any other weight, such as SemiBold, switches to Bold
      // and not to Normal.
      bool isBold = (_vm.FontWeight == FontWeights.Bold);
      if (isBold)
      {
        _vm.FontWeight = FontWeights.Normal;
      }
      else
      {
        _vm.FontWeight = FontWeights.Bold;
      }
    }

    private void CanExecuteFontWeightCommand(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = true;
      var parameter = e.Parameter as IButtonCommandParameter;
      // With no button parameter, the only effect is that the command is enabled.
      if (parameter == null) return;
      bool isBold = (_vm.FontWeight == FontWeights.Bold);
      parameter.IsChecked = isBold;
      // The check state is recomputed on every CanExecute query, so the button follows changes
      // made elsewhere.
      parameter.ValueChanged = true;
    }

    private void FontStyleCommandExecute(object sender, ExecutedRoutedEventArgs e)
    {
      // Oblique is not Italic here, so an oblique style toggles to Italic.
      bool isItalic = (_vm.FontStyle == FontStyles.Italic);
      if (isItalic)
      {
        _vm.FontStyle = FontStyles.Normal;
      }
      else
      {
        _vm.FontStyle = FontStyles.Italic;
      }
    }

    private void CanExecuteFontStyleCommand(object sender, CanExecuteRoutedEventArgs e)
    {
      e.CanExecute = true;
      var parameter = e.Parameter as IButtonCommandParameter;
      if (parameter == null) return;
      bool isItalic = (_vm.FontStyle == FontStyles.Italic);
      parameter.IsChecked = isItalic;
      parameter.ValueChanged = true;
    }
  }
}
