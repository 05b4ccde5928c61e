namespace Solribex.Maquina.Cadastro.Mapas;

public static class EnumerableExtensions
{
    /// <summary>Every index at which the predicate holds.</summary>
    public static IEnumerable<int> IndexesOf<T>(this IEnumerable<T> source, Func<T, bool> predicate) =>
        source.Select((item, index) => (item, index)).Where(x => predicate(x.item)).Select(x => x.index);

    /// <summary>The inner sequences, one after the other.</summary>
    public static IEnumerable<T> Flatten<T>(this IEnumerable<IEnumerable<T>> source) => source.SelectMany(x => x);
}
