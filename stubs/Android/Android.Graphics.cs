// Stands in for Android.Graphics of Mono.Android: Color, PorterDuff.Mode and Drawable.
using System;

namespace Android.Graphics
{
    public struct Color
    {
        public static readonly Color Black = new Color(0, 0, 0);
        public static readonly Color White = new Color(255, 255, 255);

        public Color(Int32 r, Int32 g, Int32 b, Int32 a = 255)
        {
            R = (Byte)r;
            G = (Byte)g;
            B = (Byte)b;
            A = (Byte)a;
        }

        public Byte A { get; }
        public Byte R { get; }
        public Byte G { get; }
        public Byte B { get; }

    }

    public class PorterDuff
    {
        public enum Mode
        {
            SrcOver, SrcIn, SrcAtop, Multiply
        }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        /// <summary>
        /// This stub does nothing, whereas Android's Drawable tints its drawing with the given
        /// color and mode.
        /// </summary>
        public void SetColorFilter(Color color, PorterDuff.Mode mode)
        {
        }
    }
}
