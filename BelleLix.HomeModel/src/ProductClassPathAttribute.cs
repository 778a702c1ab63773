using System;
using BelleLix.Utilities;

namespace BelleLix.HomeModel
{
    /// <summary>
    /// This attribute specifies the classpath of the associated HomeProduct.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ProductClassPathAttribute : Attribute,ICrawlerInitializerAttribute
    {
        /// <summary>
        /// The class path under which the annotated HomeProduct type is registered.
        /// </summary>
        readonly string _classPath;

        /// <summary>
        /// Initialize a ProductClassPathAttribute instance.
        /// </summary>
        /// <param name="classPath">The classpath of the topclass to which the associated type belongs.</param>
        public ProductClassPathAttribute(string classPath)
        {
            _classPath = classPath;
        }

        /// <summary>
        /// Class path.
        /// </summary>
        public  string ClassPath
        {
            get { return _classPath; }
        }

        /// <summary>
        /// Register a type to the HomeProductFactory as a creator.
        /// </summary>
        /// <param name="type">The type to be registered.</param>
        /// <returns>Whether the registration is successfull.</returns>
        public bool Initialize(Type type)
        {
            // Types that are not HomeProduct are skipped quietly yet still report true, so the
            // crawler treats them as handled.
            if (type != typeof(HomeProduct) && !type.IsSubclassOf(typeof(HomeProduct)))
                return true;

            // With a null or empty class path there is nothing to register, and the result is
            // still true.
            if (_classPath == null || _classPath.Length == 0)
                return true;

            HomeProductFactory.RegisterHomeProduct(_classPath, type);
            return true;
        }
    }
}
