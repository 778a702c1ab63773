/*
 * A serializable annotation type with only a parameterless constructor; all of its behaviour comes
 * from HomeAnnotation.
 */
using System;
using BelleLix.Utilities.Serialization;
using System.Windows;
using System.Windows.Media.Media3D;
using BelleLix.MathEx;

namespace BelleLix.HomeModel
{
    #region Annotation

    [Serializable()]
    public class HomeLine : HomeAnnotation
    {
        #region constructor & deserialization constructor

        public HomeLine() : base()
        {
        }
        #endregion
    }

    #endregion Annotation
}
