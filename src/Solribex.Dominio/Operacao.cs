using System.Collections.ObjectModel;
using Solribex.Apresentacao.Graficos.Legendas;
using Solribex.Dominio;
using Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.Alarmes;
using Solribex.Maquina.Mensagens.ModuloOperacao;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinua.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinuaResumida.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasIntermitente.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasIntermitenteResumida.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasPontual.Dados;
using Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasPontualResumida.Dados;
using Solribex.Mathematics.Model.Geographic;

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloVeiculo.Alarmes
{
    public sealed record IdentidadeAlarme(string Nome);

    public static class FabricaIdentidadeAlarmeVeiculo
    {
        /// <summary>The alarm that marks a flag.</summary>
        public static IdentidadeAlarme Bandeira { get; } = new("Bandeira");
    }
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao
{
    /// <summary>One record: its geometry and its sensor values, indexed by sensor.</summary>
    public abstract class Registro<TGeometria>(TGeometria geometria, float[] valores)
    {
        public TGeometria Geometria { get; } = geometria;
        public float[] Valores { get; } = valores;
    }

    public sealed record IdentidadeApontamentoAlarme(IdentidadeAlarme IdentidadeAlarme);

    /// <summary>The average of one sensor over one section.</summary>
    public sealed record MediaSensorSecao(float Valor);
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarme.Dados
{
    public sealed class ApontamentoAlarme(IdentidadeApontamentoAlarme identidade, Position2D geometria, float[] valores) : Registro<Position2D>(geometria, valores)
    {
        public IdentidadeApontamentoAlarme Identidade { get; } = identidade;
    }
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.ApontamentosAlarmeResumido.Dados
{
    public sealed class ApontamentoAlarmeResumido(IdentidadeApontamentoAlarme identidade, Position2D geometria, float[] valores) : Registro<Position2D>(geometria, valores)
    {
        public IdentidadeApontamentoAlarme Identidade { get; } = identidade;
    }
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasPontual.Dados
{
    public sealed class TelemetriaPontual(Position2D geometria, float[] valores) : Registro<Position2D>(geometria, valores);
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasPontualResumida.Dados
{
    public sealed class TelemetriaPontualResumida(Position2D geometria, float[] valores) : Registro<Position2D>(geometria, valores);
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasIntermitente.Dados
{
    public sealed class TelemetriaIntermitente(GeoPolyLine2D geometria, float[] valores) : Registro<GeoPolyLine2D>(geometria, valores);
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasIntermitenteResumida.Dados
{
    public sealed class TelemetriaIntermitenteResumida(GeoPolyLine2D geometria, float[] valores) : Registro<GeoPolyLine2D>(geometria, valores);
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinua.Dados
{
    public sealed class TelemetriaContinuaGeometria(GeoPolygon2D geometria, float[] valores) : Registro<GeoPolygon2D>(geometria, valores);
}

namespace Solribex.Maquina.Mensagens.ModuloOperacao.TelemetriasContinuaResumida.Dados
{
    public sealed class TelemetriaContinuaResumidaGeometria(GeoPolygon2D geometria, MediaSensorSecao[] mediaSensoresSecao)
        : Registro<GeoPolygon2D>(geometria, mediaSensoresSecao.Select(x => x.Valor).ToArray())
    {
        public MediaSensorSecao[] MediaSensoresSecao { get; } = mediaSensoresSecao;
    }
}

namespace Solribex.Maquina.Cadastro.DominioOperacao.Mensagens
{
    /// <summary>
    /// What the eight record collections share: an identity unique per collection, the legend,
    /// the sensor that colours the records and the visibility, each raising PropertyChanged.
    /// </summary>
    public abstract class Colecao : Notificavel
    {
        private bool visivel = true;
        private LegendWithPaint legenda;
        private int identidadeSensor;

        protected Colecao(LegendWithPaint legenda) => this.legenda = legenda;

        public Guid Identidade { get; } = Guid.NewGuid();

        public bool Visivel { get => visivel; set => Set(ref visivel, value); }

        public LegendWithPaint Legenda { get => legenda; set => Set(ref legenda, value); }

        /// <summary>Index of the sensor value that colours the records.</summary>
        public int IdentidadeSensor { get => identidadeSensor; set => Set(ref identidadeSensor, value); }
    }
}

namespace Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarme
{
    public class ColecaoApontamentoAlarme(LegendWithPaint legenda) : Colecao(legenda)
    {
        public ObservableCollection<ApontamentoAlarme> Alarmes { get; } = [];
    }
}

namespace Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.ApontamentosAlarmeResumido
{
    public class ColecaoApontamentoAlarmeResumido(LegendWithPaint legenda) : Colecao(legenda)
    {
        public ObservableCollection<ApontamentoAlarmeResumido> Alarmes { get; } = [];
    }
}

namespace Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasPontual
{
    public class ColecaoTelemetriaPontual(LegendWithPaint legenda) : Colecao(legenda)
    {
        public ObservableCollection<TelemetriaPontual> Telemetrias { get; } = [];
    }
}

namespace Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasPontualResumida
{
    public class ColecaoTelemetriaPontualResumida(LegendWithPaint legenda) : Colecao(legenda)
    {
        public ObservableCollection<TelemetriaPontualResumida> Telemetrias { get; } = [];
    }
}

namespace Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasIntermitente
{
    public class ColecaoTelemetriaIntermitente(LegendWithPaint legenda) : Colecao(legenda)
    {
        public ObservableCollection<TelemetriaIntermitente> Telemetrias { get; } = [];
    }
}

namespace Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasIntermitenteResumida
{
    public class ColecaoTelemetriaIntermitenteResumida(LegendWithPaint legenda) : Colecao(legenda)
    {
        public ObservableCollection<TelemetriaIntermitenteResumida> Telemetrias { get; } = [];
    }
}

namespace Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinua
{
    public class ColecaoTelemetriaContinua(LegendWithPaint legenda) : Colecao(legenda)
    {
        private bool legendaSecao;

        public ObservableCollection<TelemetriaContinuaGeometria> Telemetrias { get; } = [];

        /// <summary>When true the records are coloured per section; set it before binding.</summary>
        public bool LegendaSecao { get => legendaSecao; set => Set(ref legendaSecao, value); }
    }
}

namespace Solribex.Maquina.Cadastro.DominioOperacao.Mensagens.TelemetriasContinuaResumida
{
    public class ColecaoTelemetriaContinuaResumida(LegendWithPaint legenda) : Colecao(legenda)
    {
        public ObservableCollection<TelemetriaContinuaResumidaGeometria> Telemetrias { get; } = [];
    }
}
