using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.Rendering.SceneGraph;
using Avalonia.Skia;
using Avalonia.Threading;
using SkiaSharp;
using Solribex.Apresentacao.Graficos.MapaShape;
using Solribex.Mathematics.Model.Dimensions.PlaneAngle;
using Solribex.Mathematics.Model.Geographic;

namespace Solribex.Apresentacao.Graficos.Avalonia;

/// <summary>
/// Base of the SkiaSharp-drawn 2D map control. Render records the map into an SKPicture on the UI
/// thread, and a custom draw operation replays it on the canvas of Avalonia's Skia lease. A pointer
/// press hit-tests the map; any change of the map redraws the control.
/// </summary>
public class MapaShapeSkia : Control
{
    protected MapaShapeSkia(MapaComponent mapaComponent)
    {
        MapaComponent = mapaComponent;
        MapaComponent.Invalidated += () => Dispatcher.UIThread.Post(InvalidateVisual);
        ClipToBounds = true;
    }

    public MapaComponent MapaComponent { get; }

    protected int CurrentVehiclesIndex { get; set; } = -1;
    protected int CurrentImplementIndex { get; set; } = -1;

    /// <summary>While true the view follows the selected vehicle.</summary>
    public bool NavigationMode
    {
        get => MapaComponent.NavigationMode;
        set => MapaComponent.NavigationMode = value;
    }

    protected virtual void ClearAllVehicles()
    {
        MapaComponent.ClearAllVehicles();
        CurrentVehiclesIndex = -1;
    }

    protected void AddBandeira(Position2D posicao) => MapaComponent.AddBandeira(posicao);

    protected void SetSelectedVehiclePositionAndHeading(Position2D posicao, ArcDegree heading) =>
        MapaComponent.SetSelectedVehiclePositionAndHeading(posicao, heading);

    protected void SetVehiclePositionAndHeading(Position2D posicao, ArcDegree heading, int vehicleIndex) =>
        MapaComponent.SetVehiclePositionAndHeading(posicao, heading, vehicleIndex);

    public override void Render(DrawingContext context)
    {
        var bounds = new Rect(Bounds.Size);
        using var recorder = new SKPictureRecorder();
        MapaComponent.Draw(recorder.BeginRecording(new SKRect(0, 0, (float)bounds.Width, (float)bounds.Height)), bounds.Width, bounds.Height);
        context.Custom(new SkiaDrawOperation(bounds, recorder.EndRecording()));
    }

    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        base.OnPointerPressed(e);
        var point = e.GetPosition(this);
        MapaComponent.HitTest(point.X, point.Y);
    }

    /// <summary>Replays the picture recorded on the UI thread on the render thread's Skia canvas.</summary>
    private sealed class SkiaDrawOperation(Rect bounds, SKPicture picture) : ICustomDrawOperation
    {
        public Rect Bounds => bounds;

        public bool HitTest(Point p) => bounds.Contains(p);

        public bool Equals(ICustomDrawOperation? other) => ReferenceEquals(this, other);

        public void Render(ImmediateDrawingContext context)
        {
            if (context.TryGetFeature<ISkiaSharpApiLeaseFeature>() is not { } leaseFeature)
                return;
            using var lease = leaseFeature.Lease();
            lease.SkCanvas.DrawPicture(picture);
        }

        public void Dispose() => picture.Dispose();
    }
}
