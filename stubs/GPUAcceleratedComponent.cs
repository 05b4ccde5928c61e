// Stand-in for SolribexEngine's GPUAcceleratedComponent, the engine's GL host control (not in
// this repository). A plain Avalonia control with no GPU: it calls OnInit once when first laid
// out, OnResize on every size change and OnRender once per rendered frame, with Time.DeltaTime set.
using System.Diagnostics;
using Avalonia.Controls;
using Avalonia.Media;
using SolribexEngine.Renderer;
using SolribexEngine.Util;

namespace SolribexEngine;

public abstract class GPUAcceleratedComponent : Control
{
    private readonly Stopwatch clock = new();
    private bool initialized;
    private bool frameDue = true;

    protected abstract void OnInit();

    protected abstract void OnRender();

    protected abstract void OnResize(float width, float height);

    protected override void OnSizeChanged(SizeChangedEventArgs e)
    {
        base.OnSizeChanged(e);
        ScreenMetrics.PixelDensity = (float)(TopLevel.GetTopLevel(this)?.RenderScaling ?? 1);
        if (!initialized)
        {
            OnInit();
            initialized = true;
        }
        OnResize((float)e.NewSize.Width, (float)e.NewSize.Height);
    }

    public override void Render(DrawingContext context)
    {
        // Other invalidations (layout, the first show) may render again; only a due frame runs.
        if (!initialized || !frameDue)
            return;
        frameDue = false;
        Time.DeltaTime = Time.FixedDeltaTime ?? (float)clock.Elapsed.TotalSeconds;
        clock.Restart();
        Time.FrameCount++;
        GPUContext.GL.Calls.Clear();
        OnRender();
        TopLevel.GetTopLevel(this)?.RequestAnimationFrame(_ =>
        {
            frameDue = true;
            InvalidateVisual();
        });
    }
}
