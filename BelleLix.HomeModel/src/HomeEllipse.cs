using System;

namespace BelleLix.HomeModel
{
    /// <summary>
    /// Ellipse annotation inscribed in the box of StartPoint and EndPoint; it adds nothing beyond
    /// HomeAnnotation.
    /// </summary>
    [Serializable]
    public class HomeEllipse : HomeAnnotation
    {
    }
}
