/*
 * Drives a tractor model in the scene. TractorController finds its wheel, axle and sprayer child
 * entities once in OnCreate, and on each OnUpdate it rolls the wheels from the current velocity
 * and turns the front wheels and axle by the axis angle. Callers set velocity and steering, and
 * must call ValidateNumberOfSections before SetSection, which switches emitters on contiguous
 * groups of sprayers. CircularArray holds the last four Vector2 values.
 */
using System.Numerics;
using SolribexEngine;
using SolribexEngine.Components;
using SolribexEngine.Util;
using Arch.Core.Extensions;
using static SolribexEngine.Scene;
using Arch.Core;
using System.Runtime.CompilerServices;
using Arch.Relationships;

namespace Solribex.Maquina.Cadastro.Mapas.Avalonia;

sealed class TractorController : Behaviour
{ 
    Entity? rodasFrontais;
    Entity? rodasTraseiras;
    Entity? eixo;

    float velocity;

    float angleF;
    float angleT;

    float axisAngle;

    float radiusF = 1.435f;
    float radiusT = 1.945f;

    /// <summary>
    /// Every allowed count divides 18 evenly, so SetSection's groups split the sprayers with no
    /// remainder.
    /// </summary>
    int[] numberOfSections = { 1, 2, 3, 6, 9, 18 };
    List<Entity> sprayers = new();
    int currentSectionCount;

    public override void OnCreate()
    {
        Get<TagComponent>();
        PrintEntityTree(entity);

        rodasFrontais = FindChildEntity(entity, "Rodas frontais");
        rodasTraseiras = FindChildEntity(entity, "Rodas traseiras");

        // The sprayers are sorted by tag name, so the index ranges in SetSection follow name
        // order.
        sprayers = CurrentScene.FindEntitiesStartsWith(entity,"Point")
            .OrderBy(f => f.Get<TagComponent>().Name)
            .ToList();

        eixo = FindChildEntity(entity, "Eixo");
    }

    public override void OnUpdate()
    {
        // Each angle grows by distance over radius. For example, velocity 2 and DeltaTime 0.1 give
        // 0.2/1.435 ≈ 0.139 rad at the front, so the smaller front wheels turn faster than the
        // rear ones.
        angleF -= velocity / radiusF * Time.DeltaTime;
        angleT -= velocity / radiusT * Time.DeltaTime;

        if (rodasFrontais.HasValue)
        {
            var dianteira = rodasFrontais.Value;
            // The front wheels combine the steering yaw with their rolling pitch, while the rear
            // wheels only roll.
            dianteira.Get<TransformComponent>().localTransform.Rotation = Quaternion.CreateFromYawPitchRoll(axisAngle, angleF, 0);
        }

        if (rodasTraseiras.HasValue)
        {
            var traseira = rodasTraseiras.Value;
            traseira.Get<TransformComponent>().localTransform.Rotation = Quaternion.CreateFromYawPitchRoll(0, angleT, 0);
        }

        if (eixo.HasValue)
        {
            var eixoEntity = eixo.Value;
            eixoEntity.Get<TransformComponent>().localTransform.Rotation = Quaternion.CreateFromYawPitchRoll(axisAngle, 0, 0);
        }
    }

    public void SetVelocity(float velocity) => this.velocity = velocity;

    public void SetAngleAxis(float axisAngle) => this.axisAngle = axisAngle;

    /// <summary>
    /// An invalid count resets the stored count to 0, which makes SetSection do nothing until a
    /// valid count is given.
    /// </summary>
    public bool ValidateNumberOfSections(int sectionCount)
    {
        if (numberOfSections.Contains(sectionCount))
        {
            currentSectionCount = sectionCount;
            return true;
        }

        currentSectionCount = 0;
        return false;
    }

    public void SetSection(int number, bool enable)
    {
        if (currentSectionCount == 0 || sprayers.Count == 0) return;

        // Section numbers start at zero. With 6 sections each group has 3 sprayers, so number 2
        // covers indices 6 to 8.
        int sprayersByGroup = 18 / currentSectionCount;
        int initialIndex = number * sprayersByGroup;

        for (int i = initialIndex; i < initialIndex + sprayersByGroup; i++)
        {
            var sprayer = sprayers[i];
            sprayer.Get<EmitterComponent>().Running = enable;
        }
    }

    /// <summary>
    /// A depth-first search that checks the root itself first, returns the first matching name, and
    /// returns null if nothing matches.
    /// </summary>
    private Entity? FindChildEntity(Entity root, string name)
    {
        if (root.Get<TagComponent>().Name == name)
            return root;

        if (root.HasRelationship<ParentOf>())
        {
            foreach (var child in root.GetRelationships<ParentOf>())
            {
                var result = FindChildEntity(child.Key, name);
                if (result.HasValue)
                    return result;
            }
        }

        return null;
    }

    /// <summary>
    /// Visits every descendant depth-first through ParentOf relationships, reading each tag.
    /// </summary>
    private void PrintEntityTree(Entity root)
    {
        var tag = root.Get<TagComponent>();

        if (root.HasRelationship<ParentOf>())
        {
            foreach (var child in root.GetRelationships<ParentOf>())
            {
                PrintEntityTree(child.Key);
            }
        }
    }
}

enum CameraView
{
    Perspective,
    Ortographic,
}

enum CameraState
{
    ReadKey,
    Animation,
}

sealed class CircularArray
{
    Queue<Vector2> array = new Queue<Vector2>();
    int maxSize = 4;

    /// <summary>
    /// Returns true only once four values are held.
    /// </summary>
    public bool Enable() => array.Count == maxSize;

    public void Add(Vector2 value)
    {
        // When the queue is full the oldest value is dropped, so Get returns the latest four,
        // oldest first.
        if (array.Count == maxSize)
        {
            array.Dequeue(); 
        }
        array.Enqueue(value);
    }

    public Vector2[] Get() => array.ToArray();
}
