using System.Collections.Generic;
using System.IO;
using BelleLix.NetInterface.NetOperators;
using BelleLix.Utilities;
using BelleLix.WebInterface;

namespace BelleLix.HomeModel
{
    /// <summary>
    /// The catalogue products in use, each read once from the server's product info.
    /// </summary>
    public static class ProductManager
    {
        private static readonly Dictionary<int, Product> _products = new Dictionary<int, Product>();

        /// <summary>
        /// The product with this id, or null when the server gives no info on it. Setting its
        /// ProductUrl loads its model, downloaded into PathConstants.ProductModelPath when missing.
        /// </summary>
        public static Product GetProduct(int productId)
        {
            Product product;
            if (_products.TryGetValue(productId, out product))
            {
                return product;
            }

            RetrieveProductResponse info = ProductOperator.Create(productId).GetInfo();
            if (info == null)
            {
                return null;
            }

            product = new Product(productId)
            {
                Name = info.Name,
                Model = info.Model,
                CategoryPath = info.CategoryPath,
                Brand = info.Brand,
                Manufacturer = info.Manufacturer,
                UserId = info.UserId,
                FjPrice = info.FjPrice,
                RetailPrice = info.RetailPrice,
                StarRating = info.StarRating,
                Description = info.Description,
                LastUpdateTime = info.LastUpdateTime,
            };
            if (info.ProductUrl != null)
            {
                product.ProductUrl = info.ProductUrl;
            }
            _products.Add(productId, product);
            return product;
        }

        /// <summary>
        /// The entries of the server's id-to-url map whose model file, named after the url as
        /// Product.LoadInfo names it, is not among the local models.
        /// </summary>
        public static Dictionary<int, string> GetUpdatedProducts(Dictionary<int, string> productIdUrlMap)
        {
            Dictionary<int, string> updated = new Dictionary<int, string>();
            if (productIdUrlMap == null)
            {
                return updated;
            }
            foreach (KeyValuePair<int, string> pair in productIdUrlMap)
            {
                string fileName = Path.ChangeExtension(Path.GetFileName(pair.Value.TrimEnd('/')), "fpmf");
                if (!File.Exists(Path.Combine(PathConstants.ProductModelPath, fileName)))
                {
                    updated.Add(pair.Key, pair.Value);
                }
            }
            return updated;
        }
    }
}
