using System;
using BelleLix.Utilities.Serialization;

namespace BelleLix.HomeModel
{
    /// <summary>
    /// Holds annotations; drawn at rendering priority 3.
    /// </summary>
    [Serializable()]
    [HomeObjectContainer(3)/*3 is the sequence number in RenderingPriorityGroup*/]
    public class AnnotationContainer : HomeObject
    {
    }
}
