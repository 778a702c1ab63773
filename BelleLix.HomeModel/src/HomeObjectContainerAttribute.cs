using System;
using BelleLix.Utilities;

namespace BelleLix.HomeModel
{
    /// <summary>
    /// This attribute indicates the home object types hosted by a home object type.
    /// The home object types hosted are defined by the 'Children' property of the home object type.
    /// The sequence number is to uniqe identify the home object types hosted, the lower the number is, the earlier the home object type will be iniialized.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class HomeObjectContainerAttribute : Attribute,ICrawlerInitializerAttribute
    {
        /// <summary>
        /// A lower sequence number means the type is initialized earlier, and the number should be
        /// unique among containers.
        /// </summary>
        readonly int _seq;

        /// <summary>
        /// Initialize a HomeObjectContainerAttribute instance
        /// </summary>
        /// <param name="seq">The sequence number of the container type.</param>
        public HomeObjectContainerAttribute(int seq)
        {
            // The number is stored and used only when Initialize registers the type.
            _seq = seq;
        }

        public HomeObjectContainerAttribute(HomeModelContainerType type)
            : this((int)type)
        {
        }

        public HomeObjectContainerAttribute(HomeObjectBasicType type)
            : this((int)type)
        {
        }

        /// <summary>
        /// Register object types supported by the home object type.
        /// </summary>
        /// <param name="type">The type of the home object type.</param>
        /// <returns>Always return true.</returns>
        public bool Initialize(Type type)
        {
            // register collection
            World.RegisterContainer(_seq, type);

            // Always true; registration gives no failure result.
            return true;
        }
    }

    /// <summary>
    /// Sequence numbers of the model's own containers.
    /// </summary>
    public enum HomeModelContainerType
    {
        WallContainer = 1,
        TemporaryContainer = 4,
    }

    /// <summary>
    /// Sequence numbers of containers that plug-in parts add after the model's own.
    /// </summary>
    public enum HomeObjectBasicType
    {
        High_Voltage = 6,
    }
}
