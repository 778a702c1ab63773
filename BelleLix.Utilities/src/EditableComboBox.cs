using System.Windows.Controls;

namespace BelleLix.Utilities
{
    /// <summary>
    /// A combo box whose value can also be typed in.
    /// </summary>
    public class EditableComboBox : ComboBox
    {
        public EditableComboBox()
        {
            IsEditable = true;
        }
    }
}
