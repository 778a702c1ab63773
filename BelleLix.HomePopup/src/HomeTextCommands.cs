/*
 * Holds two shared ribbon drop-down commands, bold and italic, which the static constructor
 * creates once with Ribbon as their owner type.
 */
using DevComponents.WpfRibbon;

namespace BelleLix.HomePopup
{
    public static class HomeTextCommands
    {
        public static ButtonDropDownCommand BoldText;
        public static ButtonDropDownCommand ItalicText;

        static HomeTextCommands()
        {
            BoldText = new ButtonDropDownCommand("Bold", "BoldText", typeof(Ribbon));
            ItalicText = new ButtonDropDownCommand("Italic", "ItalicText", typeof(Ribbon));

        }
    }
}
