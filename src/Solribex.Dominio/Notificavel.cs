using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Solribex.Dominio;

/// <summary>Raises PropertyChanged under the name of the property that was set.</summary>
public abstract class Notificavel : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    protected void Set<T>(ref T field, T value, [CallerMemberName] string nome = "")
    {
        field = value;
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nome));
    }
}
