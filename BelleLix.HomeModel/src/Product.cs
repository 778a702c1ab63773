using System;
using System.IO;
using System.ComponentModel;
using System.Threading;
using System.Windows.Threading;
using BelleLix.Utilities;
using System.Runtime.Serialization;
using System.Windows;
using System.Runtime.CompilerServices;
using BelleLix.DesignFileIO;
using BelleLix.NetInterface;

namespace BelleLix.HomeModel
{
    /// <summary>
    /// Catalog metadata for a product plus its loaded ProductModel. The model is NonSerialized and
    /// is rebuilt from the cached or downloaded file after deserialization.
    /// </summary>
    [Serializable]
    public class Product : INotifyPropertyChanged
    {
        private readonly int _productId;
        /// <summary>
        /// 产品id
        /// </summary>
        public int ProductId
        {
            get
            {
                return _productId;
            }
        }

        /// <summary>
        /// 产品目录
        /// </summary>
        public string CategoryPath
        {
            get;
            set;
        }

        /// <summary>
        /// 产品名称
        /// </summary>
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// 产品型号
        /// </summary>
        public string Model
        {
            get;
            set;
        }

        /// <summary>
        /// 产品设计者的id
        /// </summary>
        public int UserId
        {
            get;
            set;
        }

        /// <summary>
        /// 批发价
        /// </summary>
        public decimal FjPrice
        {
            get;
            set;
        }

        /// <summary>
        /// 零售价
        /// </summary>
        public decimal RetailPrice
        {
            get;
            set;
        }

        /// <summary>
        /// 品牌 Brand
        /// </summary>
        public string Brand
        {
            get;
            set;
        }

        /// <summary>
        /// 制造商 Manufacturer
        /// </summary>
        public string Manufacturer
        {
            get;
            set;
        }

        /// <summary>
        /// 产品星星评级
        /// </summary>
        public int StarRating
        {
            get;
            set;
        }

        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// 最后更新时间
        /// </summary>
        public string LastUpdateTime
        {
            get;
            set;
        }

        [NonSerialized]
        private ProductModel _productModel;

        /// <summary>
        /// 存放ProductModel
        /// </summary>
        public ProductModel ProductModel
        {
            get
            {
                return _productModel;
            }
            set
            {
                _productModel = value;
                NotifyPropertyChanged("ProductModel");
            }
        }

        /// <summary>
        /// 原始下载值
        /// </summary>
        private string _productUrl;

        /// <summary>
        /// The model file is cached under ProductModelPath by name and is downloaded only when
        /// missing. It returns false when there is no URL or the download or the load fails; in
        /// that case ProductModel stays as it was.
        /// </summary>
        public bool LoadInfo()
        {
            if (ProductUrl == null)
            {
                return false;
            }

            string fileName = GetProductModelFileName();
            string filePath = Path.Combine(PathConstants.ProductModelPath,
                                           fileName);
            if (!File.Exists(filePath))
            {
                bool result = NetInterface.NetOperators.ProductOperator.DownloadModel(ProductUrl,
                    filePath);
                if (!result)
                {
                    return false;
                }
            }

            try
            {
                using (FileStream stream = File.Open(filePath,
                    FileMode.Open, FileAccess.Read))
                {
                    ProductModel pm = new ProductModel();
                    pm.Load(stream);
                    // Assigned only after Load succeeds, so a partly loaded model is never
                    // published.
                    ProductModel = pm;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// 描述产品模型的文件的下载地址
        /// </summary>
        public string ProductUrl
        {
            get
            {
                return _productUrl;
            }
            // Setting the URL loads the model right away. With a WPF Application the load runs
            // synchronously on its dispatcher at Render priority; with none (tests, tools) it runs
            // on the calling thread.
            set
            {
                _productUrl = value;

                Application app = Application.Current;
                if (app == null)
                {
                    LoadInfo();
                }
                else
                {
                    app.Dispatcher.Invoke(DispatcherPriority.Render,
                                      new SendOrPostCallback(
                                          delegate(object data)
                                          {
                                              LoadInfo();
                                              return;
                                          }), null);
                }

                NotifyPropertyChanged("ProductUrl");
            }
        }

        /// <summary>
        /// The file name of the URL's last path segment with its extension changed to fpmf, e.g.
        /// "a/b/chair.zip/" gives "chair.fpmf", so the file stays in the cache folder. Trailing
        /// slashes are trimmed first so the last segment is not empty.
        /// </summary>
        private string GetProductModelFileName()
        {
            string productUrl = ProductUrl.TrimEnd(new char[] { '/' });
            string[] temp;
            temp = productUrl.Split(new char[] { '/' });
            string result = Path.GetFileName(temp[temp.Length - 1]);
            result = Path.ChangeExtension(result,
                "fpmf");

            return result;
        }

        public Product(int productId)
        {
            _productId = productId;
        }

        /// <summary>
        /// The model is not serialized, so it is reloaded from the cache or network on
        /// deserialization. The result is ignored, so the model can stay null.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            LoadInfo();
        }

        private void NotifyPropertyChanged(String propertyName)
        {
            PropertyChangedEventArgs eventArgs = new
            PropertyChangedEventArgs(propertyName);
            if (PropertyChanged != null)
            {
                PropertyChanged(this, eventArgs);
            }
        }

        /// <summary>
        /// NonSerialized so subscribers are not pulled into the saved design.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
    }
}
