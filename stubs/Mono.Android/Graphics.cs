// Stand-in for Android.Graphics, Android.Graphics.Drawables and Android.Media (Orientation) of
// Mono.Android: bitmaps decoded and encoded by SkiaSharp, colors, paints, typefaces.
using System;
using System.Globalization;
using System.IO;
using SkiaSharp;

namespace Android.Graphics
{
    public sealed class Bitmap : Java.Lang.Object
    {
        internal readonly SKBitmap Sk;
        internal Bitmap(SKBitmap sk) { Sk = sk; }

        public int Width => Sk.Width;
        public int Height => Sk.Height;

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            using var image = SKImage.FromBitmap(Sk);
            using var data = image.Encode(format.Format, quality);
            if (data == null) return false;
            data.SaveTo(stream);
            return true;
        }

        /// <summary>The (x, y, width, height) part of source, transformed by m.</summary>
        public static Bitmap CreateBitmap(Bitmap source, int x, int y, int width, int height, Matrix m, bool filter)
        {
            var bounds = m.Sk.MapRect(SKRect.Create(width, height));
            var result = new SKBitmap((int)Math.Round(bounds.Width), (int)Math.Round(bounds.Height));
            using (var canvas = new SKCanvas(result))
            {
                canvas.Translate(-bounds.Left, -bounds.Top);
                canvas.Concat(m.Sk);
                canvas.DrawBitmap(source.Sk, SKRect.Create(x, y, width, height), SKRect.Create(width, height));
            }
            return new Bitmap(result);
        }

        public sealed class CompressFormat : Java.Lang.Object
        {
            internal readonly SKEncodedImageFormat Format;
            CompressFormat(SKEncodedImageFormat format) { Format = format; }
            /// <summary>
            /// Only JPEG is offered here; Android's CompressFormat also has PNG and WEBP.
            /// </summary>
            public static readonly CompressFormat Jpeg = new CompressFormat(SKEncodedImageFormat.Jpeg);
        }
    }

    public static class BitmapFactory
    {
        /// <summary>The decoded picture, or null when the data is not one.</summary>
        public static Bitmap DecodeStream(Stream stream)
        {
            var copy = new MemoryStream();
            stream.CopyTo(copy);
            return Decode(copy.ToArray());
        }

        internal static Bitmap Decode(byte[] data)
        {
            var sk = SKBitmap.Decode(data);
            return sk == null ? null : new Bitmap(sk);
        }
    }

    public class Matrix : Java.Lang.Object
    {
        internal SKMatrix Sk = SKMatrix.Identity;
        public void SetScale(float sx, float sy) => Sk = SKMatrix.CreateScale(sx, sy);
        public void SetRotate(float degrees) => Sk = SKMatrix.CreateRotationDegrees(degrees);
        public bool PostScale(float sx, float sy) { Sk = Sk.PostConcat(SKMatrix.CreateScale(sx, sy)); return true; }
    }

    public struct Color
    {
        readonly int argb;
        public Color(int argb) { this.argb = argb; }
        public static Color Blue => new Color(unchecked((int)0xFF0000FF));
        public static implicit operator int(Color c) => c.argb;

        /// <summary>"#RRGGBB" or "#AARRGGBB".</summary>
        public static Color ParseColor(string colorString)
        {
            // Only the hex forms are accepted; Android's ParseColor also takes color names such as
            // "red", which throw here.
            if (colorString == null || colorString[0] != '#' || (colorString.Length != 7 && colorString.Length != 9))
                throw new ArgumentException("Unknown color");
            uint v = uint.Parse(colorString.Substring(1), NumberStyles.HexNumber);
            return new Color(unchecked((int)(colorString.Length == 7 ? v | 0xFF000000 : v)));
        }
    }

    public enum TypefaceStyle { Normal = 0, Bold = 1, Italic = 2, BoldItalic = 3 }

    public sealed class Typeface : Java.Lang.Object
    {
        public static Typeface Default { get; } = new Typeface();
        public static Typeface DefaultBold { get; } = new Typeface();
    }

    public class Paint : Java.Lang.Object
    {
        public float StrokeWidth { get; set; }
        public Color Color { get; set; }
        public bool AntiAlias { get; set; }
        public Cap StrokeCap { get; set; }
        /// <summary>
        /// The style is ignored and stored nowhere, unlike Android's Paint.
        /// </summary>
        public void SetStyle(Style style) { }

        public sealed class Style : Java.Lang.Object { public static readonly Style FillAndStroke = new Style(); }
        public sealed class Cap : Java.Lang.Object { public static readonly Cap Round = new Cap(); }
    }

    /// <summary>Nothing is drawn on the stand-in's screen: it lists views, it does not paint them.</summary>
    public class Canvas : Java.Lang.Object
    {
        public void DrawCircle(float cx, float cy, float radius, Paint paint) { }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object { }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap; }
        public Bitmap Bitmap { get; }
    }

    public class ColorDrawable : Drawable
    {
        /// <summary>
        /// The color is dropped, so this drawable holds no color, unlike Android's ColorDrawable.
        /// </summary>
        public ColorDrawable(Color color) { }
    }
}

namespace Android.Media
{
    /// <summary>ExifInterface orientations.</summary>
    public enum Orientation { Undefined = 0, Normal = 1, FlipHorizontal = 2, Rotate180 = 3, FlipVertical = 4, Transpose = 5, Rotate90 = 6, Transverse = 7, Rotate270 = 8 }
}
