using System;
using System.Collections.Generic;

namespace BelleLix.HomeModel
{
    /// <summary>
    /// Creates the HomeProduct of a catalogue product, of the class registered (through
    /// ProductClassPathAttribute) for the class path in its model's metadata.
    /// </summary>
    public static class HomeProductFactory
    {
        private static readonly Dictionary<string, Type> _types = new Dictionary<string, Type>();

        public static void RegisterHomeProduct(string classPath, Type t)
        {
            _types[classPath] = t;
        }

        /// <summary>
        /// Null when the catalogue does not know the product. A class path without a registered
        /// class of its own takes that of its nearest registered ancestor path (e.g.
        /// /Product/WallFixture/Door/Sliding that of /Product/WallFixture/Door), at last HomeProduct.
        /// </summary>
        public static HomeProduct CreateProduct(int productId)
        {
            Product product = ProductManager.GetProduct(productId);
            if (product == null)
            {
                return null;
            }

            string path = product.ProductModel == null ? "" : product.ProductModel.Metadata.ProductClass ?? "";
            Type type;
            while (!_types.TryGetValue(path, out type))
            {
                if (path.Length == 0)
                {
                    type = typeof(HomeProduct);
                    break;
                }
                path = path.Substring(0, Math.Max(path.LastIndexOf('/'), 0));
            }
            return (HomeProduct)Activator.CreateInstance(type, productId);
        }
    }
}
