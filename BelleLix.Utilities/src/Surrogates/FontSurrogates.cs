/*
 * Each struct holds a WPF font value in one plain field that the formatters can store. The style
 * is kept as its invariant converter string, and the weight and stretch as OpenType numbers, for
 * example Bold as 700 and Normal stretch as 5.
 */
using System;
using System.Windows;

namespace BelleLix.Utilities.Surrogates
{
    /// <summary>
    /// Serializable stand-ins for the WPF font values, cast to and from them explicitly.
    /// </summary>
    [Serializable]
    public struct FontStyleSurrogate
    {
        private string _style;

        public static explicit operator FontStyle(FontStyleSurrogate surrogate)
        {
            // A default struct holds a null string, which reads back as Normal.
            if (string.IsNullOrEmpty(surrogate._style))
            {
                return FontStyles.Normal;
            }

            return (FontStyle)new FontStyleConverter().ConvertFromInvariantString(surrogate._style);
        }

        public static explicit operator FontStyleSurrogate(FontStyle style)
        {
            return new FontStyleSurrogate { _style = new FontStyleConverter().ConvertToInvariantString(style) };
        }
    }

    [Serializable]
    public struct FontWeightSurrogate
    {
        private int _weight;

        public static explicit operator FontWeight(FontWeightSurrogate surrogate)
        {
            // Zero is the default field value, and FromOpenTypeWeight accepts only 1 to 999, so
            // zero maps to Normal (400) instead.
            return surrogate._weight == 0 ? FontWeights.Normal : FontWeight.FromOpenTypeWeight(surrogate._weight);
        }

        public static explicit operator FontWeightSurrogate(FontWeight weight)
        {
            return new FontWeightSurrogate { _weight = weight.ToOpenTypeWeight() };
        }
    }

    [Serializable]
    public struct FontStretchSurrogate
    {
        private int _stretch;

        public static explicit operator FontStretch(FontStretchSurrogate surrogate)
        {
            // As with weight, zero means unset, since valid OpenType stretch values run from 1 to
            // 9.
            return surrogate._stretch == 0 ? FontStretches.Normal : FontStretch.FromOpenTypeStretch(surrogate._stretch);
        }

        public static explicit operator FontStretchSurrogate(FontStretch stretch)
        {
            return new FontStretchSurrogate { _stretch = stretch.ToOpenTypeStretch() };
        }
    }
}
