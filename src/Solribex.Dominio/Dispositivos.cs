using System.Collections.ObjectModel;
using Solribex.Dominio;
using Solribex.Dominio.Mensagens.ModuloCapacidade.Dados;
using Solribex.Dominio.Mensagens.ModuloSensoriamento.SensorStatus;
using Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados;
using Solribex.Mathematics.Model.Dimensions.PlaneAngle;
using Solribex.Mathematics.Model.Dimensions.Speed;
using Solribex.Mathematics.Model.Geographic;

namespace Solribex.Dominio.Mensagens.ModuloCapacidade.Dados
{
    public sealed record IdentidadeDispositivo(string Nome);
}

namespace Solribex.Dominio.Mensagens.ModuloSensoriamento.SensorStatus
{
    /// <summary>Position, heading and speed read by the position sensor.</summary>
    public sealed record StatusSensorPosicao(Position2D Posicao, ArcDegree Heading, KilometrePerHour Velocidade);

    /// <summary>A snapshot of a working device's status.</summary>
    public sealed record StatusDispositivoTrabalhando(StatusSensorPosicao StatusSensorPosicao);
}

namespace Solribex.Maquina.Cadastro.DominioCapacidade.Mensagens.ModuloBase.DispositivosTrabalhando
{
    /// <summary>A working device (a vehicle); Status is replaced whole on each reading.</summary>
    public class DispositivoTrabalhando(IdentidadeDispositivo identidade, StatusDispositivoTrabalhando status) : Notificavel
    {
        private StatusDispositivoTrabalhando status = status;

        public IdentidadeDispositivo Identidade { get; } = identidade;

        public StatusDispositivoTrabalhando Status { get => status; set => Set(ref status, value); }
    }
}

namespace Solribex.Maquina.Mensagens.ModuloControlador.DispositivosControlando.Dados
{
    public sealed record IdentidadeDispositivoControlando(string Nome);
}

namespace Solribex.Maquina.Cadastro.DominioControlador.Mensagens.ModuloBase.Controladores
{
    /// <summary>One section of an implement, on or off.</summary>
    public class ControladorSecao(bool status)
    {
        public bool Status { get; } = status;
    }

    /// <summary>
    /// An implement's controller. A section's column is its index in Secoes; a status change
    /// arrives as a Replace of that section in the collection handed to the constructor.
    /// </summary>
    public class Controlador(IdentidadeDispositivoControlando identidade, ObservableCollection<ControladorSecao> secoes)
    {
        public IdentidadeDispositivoControlando Identidade { get; } = identidade;

        public ReadOnlyObservableCollection<ControladorSecao> Secoes { get; } = new(secoes);
    }
}
