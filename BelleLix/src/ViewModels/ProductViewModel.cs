/*
 * Holds one editable bill-of-materials row for binding: each property setter stores its value in a
 * backing field, then calls NotifyPropertyChanged with that property's name so that bound views
 * refresh.
 */
using System.ComponentModel;

namespace BelleLix.ViewModels
{
    /// <summary>
    /// One row of the bill of materials. The columns marked with TableAttribute are exported.
    /// </summary>
    public class ProductViewModel : INotifyPropertyChanged
    {
        private int _productId;
        private string _productName = string.Empty;
        private string _model = string.Empty;
        private int _count;
        private decimal _fjPrice;
        private decimal _totalPrice;

        /// <summary>
        /// ProductId carries no Table attribute, unlike the other five properties.
        /// </summary>
        public int ProductId
        {
            get { return _productId; }
            // Every set raises PropertyChanged, even when the value is unchanged, and the name
            // string must match the property name for bindings to refresh.
            set { _productId = value; NotifyPropertyChanged("ProductId"); }
        }

        [Table("Name")]
        public string ProductName
        {
            get { return _productName; }
            set { _productName = value; NotifyPropertyChanged("ProductName"); }
        }

        [Table("Model")]
        public string Model
        {
            get { return _model; }
            set { _model = value; NotifyPropertyChanged("Model"); }
        }

        [Table("Count")]
        public int Count
        {
            get { return _count; }
            set { _count = value; NotifyPropertyChanged("Count"); }
        }

        [Table("Price")]
        public decimal FJPrice
        {
            get { return _fjPrice; }
            set { _fjPrice = value; NotifyPropertyChanged("FJPrice"); }
        }

        [Table("Total")]
        public decimal TotalPrice
        {
            get { return _totalPrice; }
            // TotalPrice is stored as given, so setting Count or FJPrice leaves it as it was.
            set { _totalPrice = value; NotifyPropertyChanged("TotalPrice"); }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string name)
        {
            // Copying the delegate first means a handler removed after the null check cannot make
            // the call fail.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }
    }
}
