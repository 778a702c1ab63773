using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace BelleLix.Utilities.Serialization
{
    /// <summary>
    /// The design-file format: a [Serializable] object graph written as XML. Shared and cyclic
    /// references are kept, [NonSerialized] fields are skipped, and the serialization callbacks
    /// run. The framework's NetDataContractSerializer does the work; a class saved under a
    /// DeprecatedClassName is read back as the class that now carries that attribute, and a
    /// file may name only the types DesignBinder lets through.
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
            var serializer = new NetDataContractSerializer();
            serializer.Binder = new DesignBinder();
            var settings = new XmlReaderSettings { MaxCharactersInDocument = 0 };
            foreach (KeyValuePair<string, string> name in DeprecatedNamespaces)
            {
                xml = Regex.Replace(xml, @"(?<=[""\[/])" + Regex.Escape(name.Key) + @"(?=[.""])", name.Value);
            }

            using (XmlReader reader = XmlReader.Create(new StringReader(xml), settings))
            {
                return serializer.ReadObject(reader);
            }
        }

        /// <summary>
        /// Old namespace to new namespace, from every loaded class that carries a
        /// DeprecatedPropertiesAttribute. The file names a namespace in its type names (generic
        /// arguments too) and in the XML namespaces of the fields, so both are rewritten before
        /// reading; the names are gathered once a file.
        /// </summary>
        private static Dictionary<string, string> DeprecatedNamespaces
        {
            get
            {
                var names = new Dictionary<string, string>();
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    foreach (Type type in ClassCrawler.GetLoadableTypes(assembly))
                    {
                        var attribute = (DeprecatedPropertiesAttribute)Attribute.GetCustomAttribute(
                            type, typeof(DeprecatedPropertiesAttribute), false);
                        if (attribute == null || string.IsNullOrEmpty(attribute.DeprecatedClassName))
                        {
                            continue;
                        }

                        // An old full class name ends with the class's own name (generic or not);
                        // else it is the old namespace.
                        string old = attribute.DeprecatedClassName;
                        string name = type.Name.Split('`')[0];
                        if (old.EndsWith("." + name) || old.EndsWith("." + type.Name))
                        {
                            old = old.Substring(0, old.LastIndexOf('.'));
                        }

                        if (old != type.Namespace)
                        {
                            names[old] = type.Namespace;
                        }
                    }
                }

                return names;
            }
        }
    }
}
