namespace Solribex.Apresentacao.Graficos.MapaShape;

/// <summary>The attribute values (columns 0-4) of one drawn geometry.</summary>
public sealed class Sensors(IEnumerable<float> values)
{
    public float[] SensorsValue { get; } = values.ToArray();
}
