using System;

namespace BelleLix.Utilities
{
    /// <summary>
    /// An attribute that registers the class it is put on when the class crawler meets it.
    /// </summary>
    public interface ICrawlerInitializerAttribute
    {
        /// <summary>
        /// Registers the attributed type; returns whether the registration succeeded.
        /// </summary>
        bool Initialize(Type type);
    }
}
