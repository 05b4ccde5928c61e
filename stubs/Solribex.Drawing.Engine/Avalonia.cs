// Stand-in for the in-house Avalonia drawing back end (Solribex.Drawing.Engine.Avn): a thin
// replacement of a renderer that hands each primitive on to an Avalonia DrawingContext.
using System.Numerics;
using Avalonia;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Solribex.Drawing.Engine.Avn.Screens.SinglePrecision;

namespace Solribex.Drawing.Engine.Avn
{
    public sealed class AvaloniaImageFactory : IImageFactory
    {
        public IImage CreateGlyph(ReadOnlySpan<Vector2> outline) => new AvaloniaGlyph(AvaloniaSinglePrecisionScreen.Figure(outline, true));
    }

    internal sealed record AvaloniaGlyph(Geometry Geometry) : IImage;
}

namespace Solribex.Drawing.Engine.Avn.Screens.SinglePrecision
{
    public sealed class AvaloniaSinglePrecisionScreenFactory : IScreenFactory
    {
        public IScreen Create(object surface, double width, double height) =>
            new AvaloniaSinglePrecisionScreen((DrawingContext)surface, (float)width, (float)height);
    }

    internal sealed class AvaloniaSinglePrecisionScreen(DrawingContext context, float width, float height) : IScreen
    {
        public float Width => width;
        public float Height => height;

        public void FillPolygon(ReadOnlySpan<Vector2> points, ColorModel fill, ColorModel stroke, float strokeWidth) =>
            context.DrawGeometry(Brush(fill), new ImmutablePen(Brush(stroke), strokeWidth), Figure(points, true));

        public void StrokePolyline(ReadOnlySpan<Vector2> points, ColorModel colour, float width) =>
            context.DrawGeometry(null, new ImmutablePen(Brush(colour), width), Figure(points, false));

        public void FillCircle(Vector2 centre, float radius, ColorModel fill) =>
            context.DrawEllipse(Brush(fill), null, new Point(centre.X, centre.Y), radius, radius);

        public void DrawGlyph(IImage glyph, Matrix3x2 t, ColorModel fill)
        {
            using (context.PushTransform(new Matrix(t.M11, t.M12, t.M21, t.M22, t.M31, t.M32)))
                context.DrawGeometry(Brush(fill), null, ((Avn.AvaloniaGlyph)glyph).Geometry);
        }

        private static ImmutableSolidColorBrush Brush(ColorModel c) => new(Color.FromArgb(c.Alpha, c.Red, c.Green, c.Blue));

        internal static StreamGeometry Figure(ReadOnlySpan<Vector2> points, bool closed)
        {
            var geometry = new StreamGeometry();
            using var g = geometry.Open();
            g.BeginFigure(new Point(points[0].X, points[0].Y), closed);
            foreach (var p in points[1..])
                g.LineTo(new Point(p.X, p.Y));
            g.EndFigure(closed);
            return geometry;
        }
    }
}
