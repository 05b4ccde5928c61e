using System.Collections.ObjectModel;
using Solribex.Apresentacao.Graficos.Legendas;
using Solribex.Dominio;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarme;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarmeResumido;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinua;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinuaResumida;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasIntermitente;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasIntermitenteResumida;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasPontual;
using Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasPontualResumida;
using Solribex.Mathematics.Model.Geographic;

namespace Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhandoPorAplicacao
{
    /// <summary>One (device, application) pair and its eight record collections, each kept for the pair's lifetime.</summary>
    public class DispositivoTrabalhandoPorAplicacao(LegendWithPaint legenda)
    {
        public ColecaoApontamentoAlarme ColecaoApontamentoAlarme { get; } = new(legenda);
        public ColecaoTelemetriaPontual ColecaoTelemetriaPontual { get; } = new(legenda);
        public ColecaoTelemetriaIntermitente ColecaoTelemetriaIntermitente { get; } = new(legenda);
        public ColecaoTelemetriaContinua ColecaoTelemetriaContinua { get; } = new(legenda);
        public ColecaoApontamentoAlarmeResumido ColecaoApontamentoAlarmeResumido { get; } = new(legenda);
        public ColecaoTelemetriaPontualResumida ColecaoTelemetriaPontualResumida { get; } = new(legenda);
        public ColecaoTelemetriaIntermitenteResumida ColecaoTelemetriaIntermitenteResumida { get; } = new(legenda);
        public ColecaoTelemetriaContinuaResumida ColecaoTelemetriaContinuaResumida { get; } = new(legenda);
    }
}

namespace Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.Trabalhos.Dados
{
    /// <summary>Which of the five attribute columns colours a shape layer.</summary>
    public enum ColunaSelecionada
    {
        Coluna1 = 1,
        Coluna2 = 2,
        Coluna3 = 3,
        Coluna4 = 4,
        Coluna5 = 5,
    }

    /// <summary>One shape geometry's five attribute values.</summary>
    public abstract class Shape
    {
        public float Coluna1 { get; init; }
        public float Coluna2 { get; init; }
        public float Coluna3 { get; init; }
        public float Coluna4 { get; init; }
        public float Coluna5 { get; init; }
    }

    public class ShapePonto(Position2D ponto) : Shape
    {
        public Position2D Ponto { get; } = ponto;
    }

    public class ShapeLinha(GeoPolyLine2D linha) : Shape
    {
        public GeoPolyLine2D Linha { get; } = linha;
    }

    public class ShapePoligono(GeoPolygon2D poligono) : Shape
    {
        public GeoPolygon2D Poligono { get; } = poligono;
    }

    /// <summary>A shape layer's legend, colouring column and visibility, each raising PropertyChanged.</summary>
    public abstract class InformacaoShape(LegendWithPaint legenda) : Notificavel
    {
        private bool visivel = true;
        private LegendWithPaint legenda = legenda;
        private ColunaSelecionada coluna = ColunaSelecionada.Coluna1;

        public bool Visivel { get => visivel; set => Set(ref visivel, value); }

        public LegendWithPaint Legenda { get => legenda; set => Set(ref legenda, value); }

        public ColunaSelecionada Coluna { get => coluna; set => Set(ref coluna, value); }
    }

    public class InformacaoShapePonto(LegendWithPaint legenda) : InformacaoShape(legenda)
    {
        public ObservableCollection<ShapePonto> Pontos { get; } = [];
    }

    public class InformacaoShapeLinha(LegendWithPaint legenda) : InformacaoShape(legenda)
    {
        public ObservableCollection<ShapeLinha> Linhas { get; } = [];
    }

    public class InformacaoShapePoligono(LegendWithPaint legenda) : InformacaoShape(legenda)
    {
        public ObservableCollection<ShapePoligono> Poligonos { get; } = [];
    }
}
