using System;

namespace BelleLix.Utilities.Serialization
{
    /// <summary>
    /// Names the class or namespace under which a class was saved by earlier versions, so that
    /// old design files still load.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct, AllowMultiple = false, Inherited = false)]
    public class DeprecatedPropertiesAttribute : Attribute
    {
        /// <summary>
        /// The old full class name, or the old namespace when the class name itself is unchanged.
        /// </summary>
        public string DeprecatedClassName { get; set; }
    }
}
