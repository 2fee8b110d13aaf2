// Stand-in for Mono.Android's Android.Graphics, .Drawables and .Drawables.Shapes (no Android
// SDK here): colours, and drawables, paths and canvases that keep what is set on them. Nothing
// is painted; the host prints the screen as text.
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.Graphics.Drawables.Shapes;

namespace Android.Graphics
{
    public struct Color
    {
        public Color(int r, int g, int b, int a)
        {
            R = (byte)r;
            G = (byte)g;
            B = (byte)b;
            A = (byte)a;
        }

        public byte A { get; }

        public byte R { get; }

        public byte G { get; }

        public byte B { get; }

        public static Color Transparent => new Color(0, 0, 0, 0);

        public static Color Black => new Color(0, 0, 0, 255);

        public static Color Rgb(int red, int green, int blue)
        {
            return new Color(red, green, blue, 255);
        }

        /// <summary>#RRGGBB or #AARRGGBB, as Android parses it.</summary>
        public static Color ParseColor(string colorString)
        {
            // Only # forms are accepted here, unlike Android, whose parseColor also takes colour
            // names such as "red" or "gray".
            if (colorString == null || !colorString.StartsWith("#") || (colorString.Length != 7 && colorString.Length != 9))
            {
                throw new ArgumentException("Unknown color: " + colorString);
            }
            uint value = uint.Parse(colorString.Substring(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            if (colorString.Length == 7)
            {
                value |= 0xFF000000;
            }
            return new Color((int)((value >> 16) & 0xFF), (int)((value >> 8) & 0xFF), (int)(value & 0xFF), (int)(value >> 24));
        }

        public override string ToString()
        {
            return "#" + A.ToString("X2") + R.ToString("X2") + G.ToString("X2") + B.ToString("X2");
        }
    }

    public class RectF
    {
        public RectF(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public float Left { get; }

        public float Top { get; }

        public float Right { get; }

        public float Bottom { get; }
    }

    public class Path
    {
        public enum Direction
        {
            Cw,
            Ccw
        }

        /// <summary>The rounded rectangles added, as (rect, rx, ry).</summary>
        public List<Tuple<RectF, float, float>> RoundRects { get; } = new List<Tuple<RectF, float, float>>();

        public void AddRoundRect(RectF rect, float rx, float ry, Direction dir)
        {
            // Only the rectangle and radii are recorded and the direction is dropped; Android adds
            // a closed rounded-rectangle contour to the path.
            RoundRects.Add(Tuple.Create(rect, rx, ry));
        }
    }

    public class Paint
    {
        public enum Style
        {
            Fill,
            Stroke
        }

        Style _style = Style.Fill;

        public Color Color { get; set; } = Color.Black;

        public void SetStyle(Style style)
        {
            _style = style;
        }

        public Style GetStyle()
        {
            return _style;
        }
    }

    public class Canvas
    {
        readonly Stack<Path> _saved = new Stack<Path>();

        /// <summary>The current clip, or null for none.</summary>
        public Path Clip { get; private set; }

        public int Save()
        {
            _saved.Push(Clip);
            return _saved.Count;
        }

        public void Restore()
        {
            Clip = _saved.Pop();
        }

        public bool ClipPath(Path path)
        {
            // The clip is replaced by the path, unlike Android, which intersects it with the
            // current clip; true is returned even when Android would report an empty clip.
            Clip = path;
            return true;
        }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable
    {
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; }
    }

    public class GradientDrawable : Drawable
    {
        public Color Color { get; private set; }

        public int StrokeWidth { get; private set; }

        public Color StrokeColor { get; private set; }

        public float CornerRadius { get; private set; }

        public void SetColor(Color color)
        {
            Color = color;
        }

        public void SetStroke(int width, Color color)
        {
            StrokeWidth = width;
            StrokeColor = color;
        }

        public void SetCornerRadius(float radius)
        {
            CornerRadius = radius;
        }
    }

    public class LayerDrawable : Drawable
    {
        readonly Drawable[] _layers;
        readonly int[][] _insets;

        public LayerDrawable(Drawable[] layers)
        {
            _layers = (Drawable[])layers.Clone();
            _insets = new int[layers.Length][];
            for (int i = 0; i < layers.Length; i++)
            {
                _insets[i] = new int[4];
            }
        }

        public int NumberOfLayers => _layers.Length;

        public Drawable GetDrawable(int index)
        {
            return _layers[index];
        }

        /// <summary>The layer's insets as left, top, right, bottom pixels.</summary>
        public int[] GetLayerInsets(int index)
        {
            return (int[])_insets[index].Clone();
        }

        public void SetLayerInset(int index, int l, int t, int r, int b)
        {
            _insets[index] = new[] { l, t, r, b };
        }
    }

    public class ShapeDrawable : Drawable
    {
        public ShapeDrawable(Shape shape)
        {
            Shape = shape;
        }

        public Shape Shape { get; }

        public Paint Paint { get; } = new Paint();
    }
}

namespace Android.Graphics.Drawables.Shapes
{
    public abstract class Shape
    {
    }

    public class RectShape : Shape
    {
    }
}
