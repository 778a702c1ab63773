/*
 * Pairs display text with an integer size index. The constructor only copies both values into
 * settable properties.
 */
using System.Windows;
using System.Windows.Resources;
using BelleLix.HomeModel;

namespace BelleLix.HomePopup.ViewModels
{
    public class FontSizeItem
    {
        public string Description { get; set; }
        public int  SizeIndex { get; set; }

        public FontSizeItem(string description, int sizeIndex)
        {
            Description = description;
            SizeIndex = sizeIndex;
        }
    }
}
