/*
 * Makes the second-to-last child bar of a ribbon panel fill the width left over by the other
 * children. That bar is first measured at zero width with auto-size off. If the measured width
 * leaves more than 3 units free, the bar gets the remainder and the panel is measured again.
 */
using System.Windows;
using DevComponents.WpfRibbon;

namespace BelleLix
{
    class RibbonBarPanelAd : RibbonBarPanel
    {
        protected override Size MeasureOverride(Size availableSize)
        {
            var adRibbonBar = Children[Children.Count - 2] as RibbonBar;
            if (adRibbonBar == null)
                throw new System.InvalidOperationException();

            adRibbonBar.Width = 0;
            adRibbonBar.IsAutoSizeEnabled = false;

            var adjustedSize = base.MeasureOverride(availableSize);

            double remain = availableSize.Width - adjustedSize.Width - 3;
            
            if (remain > 0)
            {
                adRibbonBar.Width = remain;
                adjustedSize = base.MeasureOverride(availableSize);
            }

            return adjustedSize;
        }
    }
}
