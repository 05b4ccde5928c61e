using Avalonia.Controls;
using Avalonia.Media;
using Avalonia.Threading;
using Solribex.Apresentacao.Graficos.MapaShape;
using Solribex.Mathematics.Model.Dimensions.PlaneAngle;
using Solribex.Mathematics.Model.Geographic;

namespace Solribex.Apresentacao.Graficos.Avalonia;

/// <summary>
/// The Avalonia control that shows a 2D map: it keeps the map component it was built with, draws it
/// through the Avalonia back end and redraws whenever the component changes.
/// </summary>
public class MapaShapeUI : Control
{
    protected MapaShapeUI(MapaComponent mapaComponent)
    {
        MapaComponent = mapaComponent;
        MapaComponent.Invalidated += () =>
        {
            if (Dispatcher.UIThread.CheckAccess()) InvalidateVisual();
            else Dispatcher.UIThread.Post(InvalidateVisual);
        };
    }

    public MapaComponent MapaComponent { get; }

    /// <summary>Index of the last vehicle added, -1 when there is none.</summary>
    protected int CurrentVehiclesIndex { get; set; } = -1;

    /// <summary>Index of the last implement added, -1 when there is none.</summary>
    protected int CurrentImplementIndex { get; set; } = -1;

    public override void Render(DrawingContext context) => MapaComponent.Draw(context, Bounds.Width, Bounds.Height);

    protected virtual void ClearAllVehicles()
    {
        MapaComponent.ClearAllVehicles();
        CurrentVehiclesIndex = -1;
    }

    protected void AddBandeira(Position2D position) => MapaComponent.AddBandeira(position);

    protected void ClearAllImages() => MapaComponent.ClearAllImages();

    protected void SetSelectedVehiclePositionAndHeading(Position2D posicao, ArcDegree heading) =>
        MapaComponent.SetSelectedVehiclePositionAndHeading(posicao, heading);
}
