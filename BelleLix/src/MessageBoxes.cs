/*
 * Shows a localized error box with an OK button when loading a file fails.
 */
#region

using System.Windows;

#endregion

namespace BelleLix
{
    internal class MessageBoxes
    {
        public static void OnLoadFileFailed()
        {
            var message = LocResources.MainWindow.FileOpenFailedMessage;

            var caption = LocResources.MainWindow.BelleLixMsgTips;

            MessageBox.Show( message, caption, MessageBoxButton.OK, MessageBoxImage.Hand );
        }
    }
}
