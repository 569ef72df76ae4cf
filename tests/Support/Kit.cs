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

/// <summary>What the Unity editor would do for a scene: set serialized fields (Host.Fill gives blank placeholder art).</summary>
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

    public static UnityEngine.Object Blank(Type type, string name) { return Host.Blank(type, name); }

    /// <summary>A child object under a parent, as a scene's hierarchy holds it.</summary>
    public static GameObject Child(this GameObject parent, string name)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        return go;
    }
}
