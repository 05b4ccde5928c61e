using Solribex.Mathematics.Model.Drawing;
using Solribex.Mathematics.Model.Geographic;

namespace Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloVeiculo.Dados;

/// <summary>The manoeuvre (turn) marker: where, how big, which way and whether it turns right.</summary>
public class ManobraInfo
{
    public float Size { get; set; } = 10;
    public Paint Paint { get; set; } = new(10, new Color(255, 255, 0, 255));
    public Position2D Position { get; set; }
    /// <summary>Degrees clockwise from north.</summary>
    public float Angle { get; set; }
    public bool Direita { get; set; }
}
