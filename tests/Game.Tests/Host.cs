using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The host's part shared by every test: a fresh engine, a fresh save folder, and builders for
/// the objects a scene would hold.
/// </summary>
public abstract class HostTest : IDisposable
{
    protected readonly string DataDir;

    protected HostTest()
    {
        DataDir = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(DataDir);
        Environment.SetEnvironmentVariable("UNITY_STANDIN_DATA", DataDir);
        Player.Reset();
        PlayerPrefs.DeleteAll();
        Restart();
    }

    public virtual void Dispose()
    {
        Player.Reset();
        PlayerPrefs.DeleteAll();
        try { Directory.Delete(DataDir, true); } catch (IOException) { }
    }

    /// <summary>What a new start of the program does to the game's save store: it is read from its file again.</summary>
    protected static void Restart()
    {
        typeof(SaveSystem).GetField("state", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
    }

    /// <summary>An inactive scene object: add components and set fields, then Activate it, as a scene load does.</summary>
    protected static GameObject Obj(string name, Transform parent = null)
    {
        var go = new GameObject(name);
        go.SetActive(false);
        if (parent)
        {
            go.transform.SetParent(parent);
        }
        return go;
    }

    protected static T Add<T>(string name, Transform parent = null) where T : Component
    {
        return Obj(name, parent).AddComponent<T>();
    }

    protected static Text Label(string name = "Text", Transform parent = null)
    {
        var text = Add<Text>(name, parent);
        text.gameObject.SetActive(true);
        return text;
    }

    protected static Button Btn(string name = "Button", Transform parent = null)
    {
        var button = Add<Button>(name, parent);
        button.gameObject.SetActive(true);
        return button;
    }

    protected static T Activate<T>(T component) where T : Component
    {
        component.gameObject.SetActive(true);
        return component;
    }

    /// <summary>Sets a serialized field, private ones too, as the scene file would.</summary>
    protected static void Set(object target, string field, object value)
    {
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info != null)
            {
                info.SetValue(target, value);
                return;
            }
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }

    protected static object Get(object target, string field)
    {
        for (var type = target.GetType(); type != null; type = type.BaseType)
        {
            var info = type.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (info != null)
            {
                return info.GetValue(target);
            }
        }
        throw new MissingFieldException(target.GetType().Name, field);
    }

    protected static void NoErrors()
    {
        Assert.Empty(Player.Exceptions);
    }
}
