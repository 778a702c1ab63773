using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace BelleLix.Utilities.Serialization
{
    /// <summary>
    /// The design-file format: a [Serializable] object graph written as XML. Shared and cyclic
    /// references are kept, [NonSerialized] fields are skipped, and the serialization callbacks
    /// run. The framework's NetDataContractSerializer does the work; a class saved under a
    /// DeprecatedClassName is read back as the class that now carries that attribute.
    /// </summary>
    public class XmlSerializer
    {
        public string Serialize(object graph)
        {
            var serializer = new NetDataContractSerializer();
            var builder = new StringBuilder();
            using (XmlWriter writer = XmlWriter.Create(builder))
            {
                serializer.WriteObject(writer, graph);
            }

            return builder.ToString();
        }

        public object Deserialize(string xml)
        {
            var serializer = new NetDataContractSerializer { Binder = new DeprecatedNameBinder() };
            var settings = new XmlReaderSettings { MaxCharactersInDocument = 0 };
            using (XmlReader reader = XmlReader.Create(new StringReader(xml), settings))
            {
                return serializer.ReadObject(reader);
            }
        }

        /// <summary>
        /// Rewrites old class names to their current ones; names it does not know are left to
        /// the default binding.
        /// </summary>
        private class DeprecatedNameBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                string renamed = typeName;
                foreach (KeyValuePair<string, string> name in DeprecatedNames)
                {
                    renamed = renamed.Replace(name.Key, name.Value);
                }

                if (renamed == typeName)
                {
                    return null;
                }

                return Type.GetType(renamed + ", " + assemblyName, false)
                    ?? AppDomain.CurrentDomain.GetAssemblies()
                        .Select(a => a.GetType(renamed, false))
                        .FirstOrDefault(t => t != null);
            }
        }

        /// <summary>
        /// Old full class name to new full class name, longest first, from every loaded class
        /// that carries a DeprecatedPropertiesAttribute.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, string>> DeprecatedNames
        {
            get
            {
                var names = new Dictionary<string, string>();
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    Type[] types;
                    try
                    {
                        types = assembly.GetTypes();
                    }
                    catch (ReflectionTypeLoadException ex)
                    {
                        types = ex.Types.Where(t => t != null).ToArray();
                    }

                    foreach (Type type in types)
                    {
                        var attribute = (DeprecatedPropertiesAttribute)Attribute.GetCustomAttribute(
                            type, typeof(DeprecatedPropertiesAttribute), false);
                        if (attribute == null || string.IsNullOrEmpty(attribute.DeprecatedClassName))
                        {
                            continue;
                        }

                        string name = type.Name;
                        string old = attribute.DeprecatedClassName.EndsWith("." + name)
                            ? attribute.DeprecatedClassName
                            : attribute.DeprecatedClassName + "." + name;
                        names[old] = type.FullName;
                    }
                }

                return names.OrderByDescending(n => n.Key.Length).ToList();
            }
        }
    }
}
