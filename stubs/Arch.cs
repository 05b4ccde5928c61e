// Stand-in for the Arch ECS (packages Arch and Arch.Relationships, not served here). Only the
// surface the map's files use: the Entity handle, component Get/Add/Set/Has and the parent-child
// relationship queries, over a plain in-memory store. It is not the real library.
using Arch.Core;
using Arch.Core.Extensions;

namespace Arch.Core
{
    /// <summary>An entity handle: an index into the component store.</summary>
    public readonly record struct Entity(int Id);

    /// <summary>The component store: one box per entity and component type.</summary>
    public static class EntityStore
    {
        internal static readonly List<Dictionary<Type, object>> Components = [];

        public static Entity Create()
        {
            Components.Add([]);
            return new Entity(Components.Count - 1);
        }
    }

    internal sealed class Box<T>(T value)
    {
        public T Value = value;
    }
}

namespace Arch.Core.Extensions
{
    public static class EntityExtensions
    {
        /// <summary>The entity's component of type T, by reference; throws when it has none.</summary>
        public static ref T Get<T>(this in Entity entity) => ref ((Box<T>)EntityStore.Components[entity.Id][typeof(T)]).Value;

        public static bool Has<T>(this in Entity entity) => EntityStore.Components[entity.Id].ContainsKey(typeof(T));

        public static void Add<T>(this in Entity entity, in T component) => EntityStore.Components[entity.Id].Add(typeof(T), new Box<T>(component));

        /// <summary>Replaces the entity's component of type T.</summary>
        public static void Set<T>(this in Entity entity, in T component) => entity.Get<T>() = component;
    }
}

namespace Arch.Relationships
{
    /// <summary>Relationships of kind T from an entity to others, stored as a component of the source.</summary>
    public static class RelationshipExtensions
    {
        public static void AddRelationship<T>(this in Entity source, Entity target, T relationship = default)
        {
            if (!source.Has<Dictionary<Entity, T>>())
                source.Add(new Dictionary<Entity, T>());
            source.Get<Dictionary<Entity, T>>()[target] = relationship;
        }

        public static bool HasRelationship<T>(this in Entity source) => source.Has<Dictionary<Entity, T>>();

        public static IEnumerable<KeyValuePair<Entity, T>> GetRelationships<T>(this in Entity source) => source.Get<Dictionary<Entity, T>>();
    }
}
