namespace Solribex.Mathematics.Model.Drawing;

/// <summary>A colour, each channel 0-255.</summary>
public readonly struct Color(int red, int green, int blue, int alpha)
{
    public int Red { get; } = red;
    public int Green { get; } = green;
    public int Blue { get; } = blue;
    public int Alpha { get; } = alpha;
}

/// <summary>A colour with a size: line width or point size.</summary>
public class Paint(float size, Color color)
{
    public float Size { get; } = size;
    public Color Color { get; } = color;
}
