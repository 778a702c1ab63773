/*
 * Holds the three strings the About window binds to; each setter stores the value, then raises
 * PropertyChanged with the property's name, so bindings made before the values are assigned still
 * update.
 */
using System.ComponentModel;

namespace BelleLix.ViewModels
{
    /// <summary>
    /// What the About window shows: version, release date and home page, set once it is built.
    /// </summary>
    public class AboutViewModel : INotifyPropertyChanged
    {
        private string _version;
        private string _publishDate;
        private string _homePageUrl;

        public string Version
        {
            get { return _version; }
            set { _version = value; NotifyPropertyChanged("Version"); }
        }

        public string PublishDate
        {
            get { return _publishDate; }
            set { _publishDate = value; NotifyPropertyChanged("PublishDate"); }
        }

        public string HomePageUrl
        {
            get { return _homePageUrl; }
            set { _homePageUrl = value; NotifyPropertyChanged("HomePageUrl"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string name)
        {
            // Reading the event into a local first keeps the null check and the call on the same
            // delegate.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }
    }
}
