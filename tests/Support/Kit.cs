using System;
using System.Collections;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine is one per process: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts on an empty engine.</summary>
public abstract class GameTest : IDisposable
{
    protected GameTest() { Host.Reset(); }
    public void Dispose() { Host.Reset(); }
}

/// <summary>What the Unity editor would do for a scene: set serialized fields, give blank placeholder art.</summary>
public static class Kit
{
    const BindingFlags All = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    static FieldInfo Field(Type type, string name)
    {
        for (Type t = type; t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, All | BindingFlags.DeclaredOnly);
            if (f != null) return f;
        }
        throw new ArgumentException(type.Name + " has no field " + name);
    }

    /// <summary>Sets a field, serialized or not, as the scene file would.</summary>
    public static T Set<T>(this T target, string field, object value)
    {
        Field(target.GetType(), field).SetValue(target, value);
        return target;
    }

    public static V Get<V>(this object target, string field) { return (V)Field(target.GetType(), field).GetValue(target); }

    /// <summary>Gives every serialized field still empty a blank placeholder: an object, a component on a new object,
    /// or an array of `count` of them.</summary>
    public static T Fill<T>(this T target, int count = 12) where T : Component
    {
        for (Type t = target.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(All | BindingFlags.DeclaredOnly))
            {
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsStatic) continue;
                object value = f.GetValue(target);
                if (f.FieldType.IsArray && (value == null || ((Array)value).Length == 0))
                {
                    Type element = f.FieldType.GetElementType();
                    if (!typeof(UnityEngine.Object).IsAssignableFrom(element)) continue;
                    Array array = Array.CreateInstance(element, count);
                    for (int i = 0; i < count; i++) array.SetValue(Blank(element, f.Name + i), i);
                    f.SetValue(target, array);
                }
                else if (typeof(UnityEngine.Object).IsAssignableFrom(f.FieldType) && (UnityEngine.Object)value == null)
                    f.SetValue(target, Blank(f.FieldType, f.Name));
            }
        return target;
    }

    /// <summary>A blank placeholder of a type: a GameObject, a component on its own GameObject, or an asset.</summary>
    public static UnityEngine.Object Blank(Type type, string name)
    {
        if (type == typeof(GameObject)) return new GameObject(name);
        if (typeof(Transform) == type) return new GameObject(name).transform;
        if (typeof(Component).IsAssignableFrom(type)) return new GameObject(name).AddComponent(type);
        var asset = (UnityEngine.Object)Activator.CreateInstance(type, true);
        asset.name = name;
        return asset;
    }

    /// <summary>A child object under a parent, as a scene's hierarchy holds it.</summary>
    public static GameObject Child(this GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }
}
