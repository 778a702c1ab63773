using System;
using System.Windows.Media;

namespace BelleLix.Utilities.Surrogates
{
    /// <summary>
    /// A serializable stand-in for a WPF Color, converted to and from it implicitly.
    /// </summary>
    [Serializable]
    public struct ColorSurrogate
    {
        private byte _a;
        private byte _r;
        private byte _g;
        private byte _b;

        public static implicit operator Color(ColorSurrogate surrogate)
        {
            return Color.FromArgb(surrogate._a, surrogate._r, surrogate._g, surrogate._b);
        }

        public static implicit operator ColorSurrogate(Color color)
        {
            return new ColorSurrogate { _a = color.A, _r = color.R, _g = color.G, _b = color.B };
        }
    }
}
