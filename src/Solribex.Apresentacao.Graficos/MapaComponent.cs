using System.Numerics;
using Solribex.Drawing;
using Solribex.Drawing.Engine;
using Solribex.Mathematics.Model.Dimensions.PlaneAngle;
using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Geographic;
using Solribex.Mathematics.Model.Geometry.DoublePrecision;

namespace Solribex.Apresentacao.Graficos.MapaShape;

/// <summary>
/// The platform-neutral 2D map: vehicles and their implements, the floor-line trail, images
/// (flags), the manoeuvre marker and the view, drawn through the screen of the factory it was
/// built with. Positions are projected in metres relative to the first position seen, and the
/// view either fits everything shown (aerial view) or follows the selected vehicle, heading up
/// (NavigationMode). Every change raises <see cref="Invalidated"/>.
/// </summary>
public abstract class MapaComponent
{
    private const float VehicleSize = 14, SelectedVehicleSize = 18, ImageSize = 16, NavigationScale = 5;
    protected static readonly ColorModel OnColour = new(0, 180, 0, 255), OffColour = new(120, 120, 120, 255);
    private static readonly ColorModel VehicleColour = new(30, 90, 220, 255), SelectedColour = new(255, 140, 0, 255),
        FlagColour = new(220, 30, 30, 255), TrailColour = new(60, 60, 60, 200), BalloonColour = new(255, 230, 120, 255);

    private readonly IScreenFactory screenFactory;
    private readonly IImage vehicleGlyph, flagGlyph, manobraGlyph, balloonGlyph;
    private readonly List<(Position2D Position, bool Visible)> images = [];
    private readonly List<Position2D> trail = [];
    private UtmZoneRelative? projection;
    private Point2D centre;
    private double scale = NavigationScale, rotation;
    private float width, height;
    private bool navigationMode, aerialView = true, floorLines;
    private (float Size, Paint Paint, Position2D Position, float Angle, bool Direita)? manobra;

    public MapaComponent(IScreenFactory screenFactory, IImageFactory imageFactory)
    {
        this.screenFactory = screenFactory;
        vehicleGlyph = imageFactory.CreateGlyph([new(0, -1), new(0.7f, 0.8f), new(0, 0.4f), new(-0.7f, 0.8f)]);
        flagGlyph = imageFactory.CreateGlyph([new(-0.05f, 0), new(-0.05f, -1), new(0.7f, -0.8f), new(0.05f, -0.6f), new(0.05f, 0)]);
        manobraGlyph = imageFactory.CreateGlyph([new(0.15f, 1), new(0.15f, -0.6f), new(-0.4f, -0.6f), new(-0.4f, -0.9f),
            new(-0.9f, -0.45f), new(-0.4f, 0), new(-0.4f, -0.3f), new(-0.15f, -0.3f), new(-0.15f, 1)]);
        balloonGlyph = imageFactory.CreateGlyph([new(0, 0), new(-0.5f, -1), new(-0.5f, -1.6f), new(0.5f, -1.6f), new(0.5f, -1)]);
    }

    /// <summary>Raised after every change that alters what is drawn.</summary>
    public event Action? Invalidated;

    /// <summary>The vehicles' positions and headings (degrees clockwise from north), index = list position.</summary>
    protected List<(Position2D Position, double Heading)> Vehicles { get; } = [];

    /// <summary>Each implement's section states; the implements are drawn behind the selected vehicle.</summary>
    protected List<List<bool>> Implements { get; } = [];

    protected int SelectedVehicleIndex { get; private set; } = -1;

    /// <summary>Where the balloon of the last clicked geometry is drawn, if anywhere.</summary>
    protected Position2D? Globo { get; set; }

    public Dictionary<string, int> ImageIndexDictionary { get; } = [];

    /// <summary>When true the view follows the selected vehicle, heading up; when false it stays where it is.</summary>
    public bool NavigationMode
    {
        get => navigationMode;
        set
        {
            navigationMode = value;
            aerialView &= !value;
            Changed();
        }
    }

    protected void Changed() => Invalidated?.Invoke();

    #region Drawing
    /// <summary>Draws on a back end surface (a DrawingContext, an SKCanvas) of the given size, through the screen factory.</summary>
    public void Draw(object surface, double width, double height) => Draw(screenFactory.Create(surface, width, height));

    public void Draw(IScreen screen)
    {
        UpdateView(screen.Width, screen.Height);
        DrawLayers(screen);
        if (trail.Count > 1)
            screen.StrokePolyline(trail.Select(ToScreen).ToArray(), TrailColour, 2);
        if (SelectedVehicleIndex >= 0)
            DrawImplements(screen, VehicleMatrix(SelectedVehicleIndex, SelectedVehicleSize));
        for (int i = 0; i < Vehicles.Count; i++)
            if (i != SelectedVehicleIndex)
                screen.DrawGlyph(vehicleGlyph, VehicleMatrix(i, VehicleSize), VehicleColour);
        if (SelectedVehicleIndex >= 0)
            screen.DrawGlyph(vehicleGlyph, VehicleMatrix(SelectedVehicleIndex, SelectedVehicleSize), SelectedColour);
        foreach (var image in images.Where(x => x.Visible))
            screen.DrawGlyph(flagGlyph, GlyphMatrix(image.Position, ImageSize, 0), FlagColour);
        if (manobra is { } m)
            screen.DrawGlyph(manobraGlyph, GlyphMatrix(m.Position, m.Size, m.Angle, m.Direita), Colour(m.Paint));
        if (Globo is { } globo)
            screen.DrawGlyph(balloonGlyph, GlyphMatrix(globo, ImageSize, 0), BalloonColour);
    }

    /// <summary>Draws the layers under everything else.</summary>
    protected abstract void DrawLayers(IScreen screen);

    /// <summary>Whether a screen point hits something drawn; the Skia control calls it on a click.</summary>
    public abstract bool HitTest(double x, double y);

    /// <summary>Every position shown, for the aerial view.</summary>
    protected virtual IEnumerable<Position2D> VisiblePositions() =>
        Vehicles.Select(x => x.Position).Concat(images.Where(x => x.Visible).Select(x => x.Position)).Concat(trail);

    private void DrawImplements(IScreen screen, Matrix3x2 vehicle)
    {
        for (int i = 0; i < Implements.Count; i++)
        {
            var cells = Implements[i];
            float top = 1.1f + i * 0.7f, left = -0.25f * cells.Count;
            for (int k = 0; k < cells.Count; k++)
            {
                float x = left + k * 0.5f;
                Vector2[] cell = [new(x, top), new(x + 0.5f, top), new(x + 0.5f, top + 0.5f), new(x, top + 0.5f)];
                screen.FillPolygon(cell.Select(p => Vector2.Transform(p, vehicle)).ToArray(), cells[k] ? OnColour : OffColour, TrailColour, 1);
            }
        }
    }

    /// <summary>The screen point of a position, under the view of the last frame.</summary>
    internal Vector2 ToScreen(Position2D position)
    {
        var m = ToMetres(position);
        double dx = m.X - centre.X, dy = m.Y - centre.Y, cos = Math.Cos(rotation), sin = Math.Sin(rotation);
        return new((float)(width / 2 + (dx * cos - dy * sin) * scale), (float)(height / 2 - (dx * sin + dy * cos) * scale));
    }

    protected static ColorModel Colour(Paint paint, double alpha = 1) =>
        new((byte)paint.Color.Red, (byte)paint.Color.Green, (byte)paint.Color.Blue, (byte)(paint.Color.Alpha * alpha));

    private Point2D ToMetres(Position2D position) => (projection ??= new UtmZoneRelative(position)).ConvertGeoToUtm(position).ToMetrePoint();

    private Matrix3x2 VehicleMatrix(int i, float size) => GlyphMatrix(Vehicles[i].Position, size, Vehicles[i].Heading);

    /// <summary>Places a glyph (units, pointing up) at a position, scaled and turned by a heading in degrees.</summary>
    private Matrix3x2 GlyphMatrix(Position2D position, float size, double heading, bool mirror = false) =>
        Matrix3x2.CreateScale(mirror ? -size : size, size) * Matrix3x2.CreateRotation((float)(heading * Math.PI / 180 - rotation))
        * Matrix3x2.CreateTranslation(ToScreen(position));

    private void UpdateView(float width, float height)
    {
        (this.width, this.height) = (width, height);
        if (navigationMode && SelectedVehicleIndex >= 0)
        {
            centre = ToMetres(Vehicles[SelectedVehicleIndex].Position);
            rotation = Vehicles[SelectedVehicleIndex].Heading * Math.PI / 180;
            scale = NavigationScale;
        }
        else if (aerialView && VisiblePositions().Select(ToMetres).ToList() is { Count: > 0 } points)
        {
            double minX = points.Min(p => p.X), maxX = points.Max(p => p.X), minY = points.Min(p => p.Y), maxY = points.Max(p => p.Y);
            centre = new((minX + maxX) / 2, (minY + maxY) / 2);
            rotation = 0;
            double span = Math.Max(maxX - minX, maxY - minY);
            scale = span < 1e-6 ? NavigationScale : 0.9 * Math.Min(width / Math.Max(maxX - minX, 1e-6), height / Math.Max(maxY - minY, 1e-6));
        }
    }

    /// <summary>Fits the view to everything shown, north up, and leaves the navigation mode.</summary>
    public void VistaAerea()
    {
        navigationMode = false;
        aerialView = true;
        Changed();
    }
    #endregion

    #region Vehicles
    public void SelectVehicle(int vehicleIndex)
    {
        SelectedVehicleIndex = vehicleIndex >= 0 && vehicleIndex < Vehicles.Count ? vehicleIndex : -1;
        Changed();
    }

    public void UnselectAllVehicles() => SelectVehicle(-1);

    /// <summary>Removes every vehicle; the vehicle index dictionary is the control's to clear.</summary>
    public void ClearAllVehicles()
    {
        Vehicles.Clear();
        SelectedVehicleIndex = -1;
        Changed();
    }

    protected void RemoveVehicleAt(int index)
    {
        Vehicles.RemoveAt(index);
        SelectedVehicleIndex = SelectedVehicleIndex == index ? -1 : SelectedVehicleIndex - (SelectedVehicleIndex > index ? 1 : 0);
        Changed();
    }

    public void SetSelectedVehiclePosition(Position2D posicao)
    {
        if (SelectedVehicleIndex >= 0)
            SetVehiclePositionAndHeading(posicao, new ArcDegree(Vehicles[SelectedVehicleIndex].Heading), SelectedVehicleIndex);
    }

    public void SetSelectedVehiclePositionAndHeading(Position2D posicao, ArcDegree heading)
    {
        if (SelectedVehicleIndex >= 0)
            SetVehiclePositionAndHeading(posicao, heading, SelectedVehicleIndex);
    }

    /// <summary>Moves one vehicle; while the floor lines are on, the selected vehicle's positions make the trail.</summary>
    public void SetVehiclePositionAndHeading(Position2D posicao, ArcDegree heading, int vehicleIndex)
    {
        if (vehicleIndex < 0 || vehicleIndex >= Vehicles.Count)
            return;
        Vehicles[vehicleIndex] = (posicao, heading.Value);
        if (floorLines && vehicleIndex == SelectedVehicleIndex)
            trail.Add(posicao);
        Changed();
    }

    public void SetUpdateSelectedVehicleFloorLines(bool on)
    {
        floorLines = on;
        if (on && SelectedVehicleIndex >= 0)
            trail.Add(Vehicles[SelectedVehicleIndex].Position);
        Changed();
    }

    /// <summary>Clears the floor-line trail.</summary>
    public void ClearAllPrimitives()
    {
        trail.Clear();
        Changed();
    }
    #endregion

    #region Images and markers
    /// <summary>Adds a flag; "Bandeira" in ImageIndexDictionary names the last one.</summary>
    public void AddBandeira(Position2D position)
    {
        images.Add((position, true));
        ImageIndexDictionary["Bandeira"] = images.Count - 1;
        Changed();
    }

    public void ClearAllImages()
    {
        images.Clear();
        ImageIndexDictionary.Clear();
        Changed();
    }

    public void HideShowAllImages(bool show)
    {
        for (int i = 0; i < images.Count; i++)
            images[i] = (images[i].Position, show);
        Changed();
    }

    public void HideShowSpecificImage(bool show, int imageIndex)
    {
        if (imageIndex < 0 || imageIndex >= images.Count)
            return;
        images[imageIndex] = (images[imageIndex].Position, show);
        Changed();
    }

    /// <summary>Replaces the manoeuvre marker: at the position, turned by angle (degrees clockwise from north), mirrored when it turns right.</summary>
    public void SetManobra(float size, Paint paint, Position2D position, float angle, bool direita)
    {
        manobra = (size, paint, position, angle, direita);
        Changed();
    }

    /// <summary>Clears the manoeuvre marker and the balloon; images stay.</summary>
    public void ClearIcons()
    {
        manobra = null;
        Globo = null;
        Changed();
    }
    #endregion
}
