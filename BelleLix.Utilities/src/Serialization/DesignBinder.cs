using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;

namespace BelleLix.Utilities.Serialization
{
    /// <summary>
    /// Lets a design file, binary or XML, name only the types a saved world holds: the program's
    /// own classes, the framework's generic collections, plain values and the WPF geometry
    /// structs. Any other type stops the load.
    /// </summary>
    public sealed class DesignBinder : SerializationBinder
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            // NetDataContractSerializer writes "0" for mscorlib.
            if (assemblyName == "0")
            {
                assemblyName = typeof(object).Assembly.FullName;
            }
            Type type = Type.GetType(typeName + ", " + assemblyName, name =>
                AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name.Name)
                ?? Assembly.Load(name), null, false);
            if (type == null || !IsDesignType(type))
            {
                throw new SerializationException("Type not allowed in a design file: " + typeName);
            }
            return type;
        }

        private static bool IsDesignType(Type type)
        {
            if (type.IsArray)
            {
                return IsDesignType(type.GetElementType());
            }
            if (type.IsGenericType && !type.GetGenericArguments().All(IsDesignType))
            {
                return false;
            }
            string ns = type.Namespace;
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                || type.Assembly.GetName().Name.StartsWith("BelleLix")
                || ns == "System.Collections.Generic" || ns == "System.Collections.ObjectModel"
                || (type.IsValueType && (ns == "System.Windows" || ns == "System.Windows.Media.Media3D"));
        }
    }
}
