// Stand-in for the in-house 3D engine SolribexEngine (not in this repository): scene graph,
// transforms, behaviours, resources, components and systems, in plain C# with no GPU. It keeps
// what the map's code sets so that it can be read back; nothing is drawn.
using System.Numerics;
using System.Reflection;
using System.Text;
using Arch.Core;
using Arch.Core.Extensions;
using Arch.Relationships;
using SolribexEngine.Components;
using SolribexEngine.Renderer;

namespace SolribexEngine
{
    /// <summary>A position and a rotation (scale is not modelled). A value type: copies are independent.</summary>
    public struct Transform
    {
        public Transform() => Rotation = Quaternion.Identity;

        public Vector3 Position { get; set; }

        public Quaternion Rotation { get; set; }

        /// <summary>Turns (Rotation only) so that the forward axis, -Z, points from Position at target.</summary>
        public void LookAt(Vector3 target, Vector3 up) =>
            Rotation = Quaternion.CreateFromRotationMatrix(Matrix4x4.CreateWorld(Vector3.Zero, target - Position, up));

        /// <summary>The transform a fraction t of the way to <paramref name="to"/>: position lerped, rotation slerped.</summary>
        public readonly Transform Blend(Transform to, float t) =>
            new() { Position = Vector3.Lerp(Position, to.Position, t), Rotation = Quaternion.Slerp(Rotation, to.Rotation, t) };

        /// <summary>This transform placed under <paramref name="parent"/>: parent ∘ this.</summary>
        internal readonly Transform Under(Transform parent) =>
            new() { Position = parent.Position + Vector3.Transform(Position, parent.Rotation), Rotation = Quaternion.Concatenate(Rotation, parent.Rotation) };
    }

    /// <summary>A script attached to an entity through a ScriptComponet.</summary>
    public abstract class Behaviour
    {
        protected Entity entity;

        public void SetEntity(Entity entity) => this.entity = entity;

        public virtual void OnCreate() { }

        public virtual void OnUpdate() { }

        protected ref T Get<T>() => ref entity.Get<T>();
    }

    /// <summary>The entities of one scene, their hierarchy and visibility.</summary>
    public class Scene
    {
        /// <summary>The relationship from a parent to each of its children.</summary>
        public struct ParentOf;

        private readonly HashSet<Entity> children = [];
        private readonly HashSet<Entity> hidden = [];

        /// <summary>The scene the systems work on: the last one bound.</summary>
        public static Scene CurrentScene { get; private set; }

        public List<Entity> Entities { get; } = [];

        public Entity MainCamera { get; set; }

        public void Bind() => CurrentScene = this;

        /// <summary>A new entity with a TagComponent of that name and an identity TransformComponent.</summary>
        public Entity CreateEntity(string name)
        {
            var entity = EntityStore.Create();
            entity.Add(new TagComponent { Name = name });
            entity.Add(new TransformComponent());
            Entities.Add(entity);
            return entity;
        }

        /// <summary>A fresh copy of the model's tree; placeholder models are a single root named after the model.</summary>
        public Entity Append(Model model) => CreateEntity(model.Name);

        public void MakeParent(Entity parent, Entity child)
        {
            parent.AddRelationship<ParentOf>(child);
            children.Add(child);
        }

        internal bool IsRoot(Entity entity) => !children.Contains(entity);

        /// <summary>The descendants of root whose tag starts with prefix, depth first.</summary>
        public List<Entity> FindEntitiesStartsWith(Entity root, string prefix)
        {
            var found = new List<Entity>();
            if (root.HasRelationship<ParentOf>())
            {
                foreach (var child in root.GetRelationships<ParentOf>())
                {
                    if (child.Key.Get<TagComponent>().Name.StartsWith(prefix))
                        found.Add(child.Key);
                    found.AddRange(FindEntitiesStartsWith(child.Key, prefix));
                }
            }
            return found;
        }

        public void SetVisible(Entity entity, bool visible)
        {
            if (visible)
                hidden.Remove(entity);
            else
                hidden.Add(entity);
        }

        public bool IsVisible(Entity entity) => !hidden.Contains(entity);
    }

    /// <summary>Loads assets from the embedded resources of one assembly, named by their path (e.g. "Assets/Grid.vs").</summary>
    public static class ResourceLoader
    {
        private static Assembly assembly;

        public static void Init(Assembly assembly) => ResourceLoader.assembly = assembly;

        private static byte[] Load(string path)
        {
            using var stream = assembly.GetManifestResourceStream(path) ?? throw new FileNotFoundException("Resource not embedded", path);
            using var memory = new MemoryStream();
            stream.CopyTo(memory);
            return memory.ToArray();
        }

        public static string LoadText(string path) => Encoding.UTF8.GetString(Load(path));

        public static ImageData LoadImage(string path) => new(Load(path));

        public static Model LoadModel(string path) => new(Path.GetFileNameWithoutExtension(path), LoadText(path));
    }

    /// <summary>An encoded image (e.g. PNG bytes).</summary>
    public sealed record ImageData(byte[] Bytes);

    /// <summary>A model file (glTF text) and its name.</summary>
    public sealed record Model(string Name, string Gltf);

    public static class ScreenMetrics
    {
        /// <summary>Device pixels per layout unit; the host sets it.</summary>
        public static float PixelDensity { get; set; } = 1;
    }
}

namespace SolribexEngine.Util
{
    public static class Time
    {
        /// <summary>Seconds since the previous frame; the host sets it before each frame.</summary>
        public static float DeltaTime { get; set; }

        /// <summary>Frames run so far; the host counts them.</summary>
        public static long FrameCount { get; set; }

        /// <summary>When set, the host uses it as every frame's DeltaTime instead of the clock (for checks).</summary>
        public static float? FixedDeltaTime { get; set; }
    }
}

namespace SolribexEngine.Components
{
    public struct TransformComponent
    {
        public Transform localTransform = new();
        public Transform worldTransform = new();

        public TransformComponent() { }
    }

    public struct TagComponent
    {
        public string Name;
    }

    public struct ScriptComponet
    {
        public Behaviour behaviour;
    }

    /// <summary>A particle emitter's settings: ranges are added to the minimums at random.</summary>
    public struct EmitterComponent
    {
        public Emitter Emitter;
        public Texture Texture;
        public Vector4 Color;
        public Vector3 MinPosition, PositionRange;
        public float MinLife, LifeRange;
        public Vector3 MinVelocity, VelocityRange;
        public float MinSize, SizeRange;
        public bool Running, Visible;
    }

    public abstract class Camera
    {
        public abstract Matrix4x4 GetProjectionViewMatrix(Transform cameraWorld);
    }

    public sealed class PerspectiveCamera(float fovY, float aspect, float near, float far) : Camera
    {
        public float FovY { get; } = fovY;
        public float Aspect { get; } = aspect;
        public float Near { get; } = near;
        public float Far { get; } = far;

        public override Matrix4x4 GetProjectionViewMatrix(Transform cameraWorld)
        {
            Matrix4x4.Invert(Matrix4x4.CreateFromQuaternion(cameraWorld.Rotation) * Matrix4x4.CreateTranslation(cameraWorld.Position), out var view);
            return view * Matrix4x4.CreatePerspectiveFieldOfView(FovY, Aspect, Near, Far);
        }
    }
}

namespace SolribexEngine.Systems
{
    public static class ScriptSystem
    {
        /// <summary>Runs OnUpdate of every script in the current scene, hidden entities included.</summary>
        public static void Update()
        {
            foreach (var entity in Scene.CurrentScene.Entities.Where(e => e.Has<ScriptComponet>()).ToList())
                entity.Get<ScriptComponet>().behaviour?.OnUpdate();
        }
    }

    public static class RenderSystem
    {
        /// <summary>Recomputes every world transform down the hierarchy; draws nothing.</summary>
        public static void Update()
        {
            var scene = Scene.CurrentScene;
            foreach (var root in scene.Entities.Where(scene.IsRoot))
                Place(root, new Transform());
        }

        private static void Place(Entity entity, Transform parentWorld)
        {
            ref var transform = ref entity.Get<TransformComponent>();
            transform.worldTransform = transform.localTransform.Under(parentWorld);
            if (entity.HasRelationship<Scene.ParentOf>())
                foreach (var child in entity.GetRelationships<Scene.ParentOf>())
                    Place(child.Key, transform.worldTransform);
        }
    }
}
