using System;
using System.Linq;
using System.Reflection;

namespace BelleLix.Utilities
{
    /// <summary>
    /// Walks the types of the given assemblies and lets every ICrawlerInitializerAttribute on
    /// them register its type (containers, product classes, presenters, popups).
    /// </summary>
    public static class ClassCrawler
    {
        public static void Crawl(Assembly[] assemblies)
        {
            foreach (Assembly assembly in assemblies.Distinct())
            {
                foreach (Type type in GetLoadableTypes(assembly))
                {
                    object[] attributes;
                    try
                    {
                        attributes = type.GetCustomAttributes(false);
                    }
                    catch (Exception ex)
                    {
                        Log.Warning("Attributes of {0} could not be read: {1}", type.FullName, ex.Message);
                        continue;
                    }

                    foreach (ICrawlerInitializerAttribute initializer in attributes.OfType<ICrawlerInitializerAttribute>())
                    {
                        if (!initializer.Initialize(type))
                        {
                            Log.Warning("{0} failed to register {1}.", initializer.GetType().Name, type.FullName);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// An assembly whose types cannot all be loaded still yields the types that did load.
        /// </summary>
        internal static Type[] GetLoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                Log.Warning("Not every type of {0} could be loaded.", assembly.FullName);
                return ex.Types.Where(t => t != null).ToArray();
            }
            catch (Exception ex)
            {
                Log.Warning("Types of {0} could not be read: {1}", assembly.FullName, ex.Message);
                return new Type[0];
            }
        }
    }
}
