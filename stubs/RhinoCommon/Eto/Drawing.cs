// Stand-in for the host's API (Eto.Drawing): the value types the plug-in's forms use.
using System;

namespace Eto.Drawing
{
    public struct Point
    {
        public Point(int x, int y) { X = x; Y = y; }
        public int X { get; set; }
        public int Y { get; set; }
        public static Point operator +(Point a, Point b) => new Point(a.X + b.X, a.Y + b.Y);
        public static implicit operator PointF(Point p) => new PointF(p.X, p.Y);
        public override string ToString() => $"{X},{Y}";
    }

    public struct PointF
    {
        public PointF(float x, float y) { X = x; Y = y; }
        public float X { get; set; }
        public float Y { get; set; }
        public override string ToString() => $"{X},{Y}";
    }

    public struct Size
    {
        public Size(int width, int height) { Width = width; Height = height; }
        public int Width { get; set; }
        public int Height { get; set; }
        public override string ToString() => $"{Width}x{Height}";
    }

    public struct Padding
    {
        public Padding(int all) : this(all, all, all, all) { }
        public Padding(int horizontal, int vertical) : this(horizontal, vertical, horizontal, vertical) { }
        public Padding(int left, int top, int right, int bottom) { }
    }

    /// <summary>A colour made of red, green, blue and alpha components from 0 to 1 (the stand-in shows no colour, so keeps none).</summary>
    public struct Color
    {
        public Color(float red, float green, float blue, float alpha = 1f) { }
    }

    [Flags]
    public enum FontStyle { None = 0, Bold = 1, Italic = 2 }

    public class Font : IDisposable
    {
        public Font(string family, float size, FontStyle style = FontStyle.None) { }
        public void Dispose() { }
    }
}
