// Stand-in for the interfaces of the in-house drawing engine (Solribex.Drawing.Engine): a thin
// replacement of a renderer's contract, with primitive types only, so the map component can draw
// through either back end below.
using System.Numerics;

namespace Solribex.Drawing
{
    /// <summary>A colour, each channel 0-255.</summary>
    public readonly record struct ColorModel(byte Red, byte Green, byte Blue, byte Alpha);
}

namespace Solribex.Drawing.Engine
{
    /// <summary>A vector outline made by an <see cref="IImageFactory"/>, drawn by the screen of the same back end.</summary>
    public interface IImage;

    /// <summary>One frame's drawing surface, in pixels, origin at the top left, y down.</summary>
    public interface IScreen
    {
        float Width { get; }
        float Height { get; }
        void FillPolygon(ReadOnlySpan<Vector2> points, ColorModel fill, ColorModel stroke, float strokeWidth);
        void StrokePolyline(ReadOnlySpan<Vector2> points, ColorModel colour, float width);
        void FillCircle(Vector2 centre, float radius, ColorModel fill);
        /// <summary>Fills the glyph's outline, placed by the transform (glyph units to pixels).</summary>
        void DrawGlyph(IImage glyph, Matrix3x2 transform, ColorModel fill);
    }

    /// <summary>Wraps a back end's surface (a DrawingContext, an SKCanvas) as a screen.</summary>
    public interface IScreenFactory
    {
        IScreen Create(object surface, double width, double height);
    }

    public interface IImageFactory
    {
        /// <summary>A glyph from a closed outline in glyph units.</summary>
        IImage CreateGlyph(ReadOnlySpan<Vector2> outline);
    }
}
