using Solribex.Mathematics.Model.Drawing;

namespace Solribex.Apresentacao.Graficos.Legendas;

/// <summary>
/// A legend of classes split at ascending limits: a value below limites[0] falls in class 0, a
/// value from limites[i-1] up to (not including) limites[i] in class i, and from the last limit on
/// in the last class. Each class has its paint, so there is one paint more than there are limits.
/// </summary>
public class LegendWithPaint(float[] limites, Paint[] paints)
{
    public IReadOnlyList<float> Limites { get; } = limites;
    public IReadOnlyList<Paint> Paints { get; } = paints;

    public Paint GetPaint(float value)
    {
        int classe = 0;
        while (classe < Limites.Count && value >= Limites[classe])
            classe++;
        return Paints[Math.Min(classe, Paints.Count - 1)];
    }
}
