/*
 * Holds the data for uploading a model: a product id, a file name and a description, where only
 * the file name is a dependency property.
 */
using System.Windows;

namespace BelleLix.ViewModels
{
    public class UploadModelViewModel : DependencyObject
    {
        /// <summary>
        /// The empty-string default means FileName reads as empty, not null, until assigned.
        /// </summary>
        public static readonly DependencyProperty FileNameProperty = DependencyProperty.Register("FileName",
                                                                                                 typeof (string),
                                                                                                 typeof (
                                                                                                     UploadModelViewModel),
                                                                                                 new UIPropertyMetadata(""));

        /// <summary>
        /// Unlike FileName, this raises no change notification.
        /// </summary>
        public int ProductId { get; set; }

        public string FileName
        {
            get { return (string) GetValue(FileNameProperty); }
            set { SetValue(FileNameProperty, value); }
        }

        public string Description { get; set; }
    }
}
