// Stand-in for the in-house SkiaSharp drawing back end (Solribex.Drawing.Engine.SkiaSharp): a thin
// replacement of a renderer that hands each primitive on to any SKCanvas.
using System.Numerics;
using global::SkiaSharp;
using Solribex.Drawing.Engine.SkiaSharp.Screens.SinglePrecision;

namespace Solribex.Drawing.Engine.SkiaSharp
{
    public sealed class SkiaImageFactory : IImageFactory
    {
        public IImage CreateGlyph(ReadOnlySpan<Vector2> outline) => new SkiaGlyph(SkiaSinglePrecisionScreen.Figure(outline, true));
    }

    internal sealed record SkiaGlyph(SKPath Path) : IImage;
}

namespace Solribex.Drawing.Engine.SkiaSharp.Screens.SinglePrecision
{
    public sealed class SkiaSinglePrecisionScreenFactory : IScreenFactory
    {
        public IScreen Create(object surface, double width, double height) =>
            new SkiaSinglePrecisionScreen((SKCanvas)surface, (float)width, (float)height);
    }

    internal sealed class SkiaSinglePrecisionScreen(SKCanvas canvas, float width, float height) : IScreen
    {
        public float Width => width;
        public float Height => height;

        public void FillPolygon(ReadOnlySpan<Vector2> points, ColorModel fill, ColorModel stroke, float strokeWidth)
        {
            using var path = Figure(points, true);
            using (var paint = Paint(fill, SKPaintStyle.Fill, 0))
                canvas.DrawPath(path, paint);
            using (var paint = Paint(stroke, SKPaintStyle.Stroke, strokeWidth))
                canvas.DrawPath(path, paint);
        }

        public void StrokePolyline(ReadOnlySpan<Vector2> points, ColorModel colour, float width)
        {
            using var path = Figure(points, false);
            using var paint = Paint(colour, SKPaintStyle.Stroke, width);
            canvas.DrawPath(path, paint);
        }

        public void FillCircle(Vector2 centre, float radius, ColorModel fill)
        {
            using var paint = Paint(fill, SKPaintStyle.Fill, 0);
            canvas.DrawCircle(centre.X, centre.Y, radius, paint);
        }

        public void DrawGlyph(IImage glyph, Matrix3x2 t, ColorModel fill)
        {
            var matrix = new SKMatrix(t.M11, t.M21, t.M31, t.M12, t.M22, t.M32, 0, 0, 1);
            canvas.Save();
            canvas.Concat(ref matrix);
            using (var paint = Paint(fill, SKPaintStyle.Fill, 0))
                canvas.DrawPath(((SkiaSharp.SkiaGlyph)glyph).Path, paint);
            canvas.Restore();
        }

        private static SKPaint Paint(ColorModel c, SKPaintStyle style, float width) =>
            new() { Color = new SKColor(c.Red, c.Green, c.Blue, c.Alpha), Style = style, StrokeWidth = width, IsAntialias = true };

        internal static SKPath Figure(ReadOnlySpan<Vector2> points, bool closed)
        {
            var path = new SKPath();
            path.MoveTo(points[0].X, points[0].Y);
            foreach (var p in points[1..])
                path.LineTo(p.X, p.Y);
            if (closed)
                path.Close();
            return path;
        }
    }
}
