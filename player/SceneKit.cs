// Scene kit: builds the objects of a scene or prefab as the Unity editor would have saved them.
//   Kit.Go(parent, "name", active)    a new GameObject under parent (null: a scene root)
//   Kit.Add<T>(go, t => ...)          adds a component and sets its fields. Scene builds (Engine.RegisterScene)
//                                     and prefab builds run no Awake/OnEnable until they return, so fields are
//                                     always set before the script wakes
//   Kit.Ui<T>(parent, "name", set)    Go + Add: a child holding one component
//   Kit.Wire(c, ("arr", n), ...)      gives each public field of c still unset a child named as the field:
//                                     an NGUI widget field (UILabel, UISprite, UISlider...) a child with that
//                                     widget, a GameObject field a child with a placeholder UISprite named as
//                                     the field, a GameObject[] field listed with n: children "arr1".."arrn"
//   Kit.Fill(c, under, "f1 f2 ...")   the same for the named fields only, as children of `under`
//   Kit.Models(parent, "hero", 5)     blank 3D models hero1..hero5 (a MeshRenderer each; heroes a DmxAvatar)
//   Kit.Prefab(path)                  the prefab registered at path, for a script's prefab field
//   Kit.Clips("bgm", 2)               blank audio clips bgm1..bgm2 (half a second each)
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public static class Kit
{
    public static GameObject Go(GameObject parent, string name, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null)
            go.transform.SetParent(parent.transform, false);
        if (!active)
            go.SetActive(false);
        return go;
    }

    public static T Add<T>(GameObject go, Action<T> set = null) where T : Component
    {
        T c = go.AddComponent<T>();
        if (set != null)
            set(c);
        return c;
    }

    public static T Ui<T>(GameObject parent, string name, Action<T> set = null) where T : Component
    {
        return Add(Go(parent, name), set);
    }

    public static T Wire<T>(T c, params (string field, int size)[] arrays) where T : Component
    {
        var sizes = new Dictionary<string, int>();
        foreach (var a in arrays)
            sizes[a.field] = a.size;
        foreach (FieldInfo f in Fields(c))
        {
            int n;
            if (f.FieldType == typeof(GameObject[]) && sizes.TryGetValue(f.Name, out n))
            {
                var items = new GameObject[n];
                for (int i = 0; i < n; i++)
                    items[i] = Placeholder(c.gameObject, f.Name + (i + 1));
                f.SetValue(c, items);
            }
            else
            {
                Create(c, f, c.gameObject);
            }
        }
        return c;
    }

    public static T Fill<T>(T c, GameObject under, string fields) where T : Component
    {
        foreach (string name in fields.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
        {
            FieldInfo f = c.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public);
            if (f == null)
                throw new ArgumentException(c.GetType().Name + " has no field " + name);
            Create(c, f, under);
        }
        return c;
    }

    public static GameObject[] Models(GameObject parent, string prefix, int n)
    {
        var models = new GameObject[n];
        for (int i = 0; i < n; i++)
        {
            models[i] = Go(parent, prefix + (i + 1));
            models[i].AddComponent<MeshRenderer>();
            if (prefix == "hero")
                models[i].AddComponent<DmxAvatar>();
        }
        return models;
    }

    public static GameObject Prefab(string path)
    {
        return Resources.Load<GameObject>(path);
    }

    public static AudioClip[] Clips(string prefix, int n)
    {
        var clips = new AudioClip[n];
        for (int i = 0; i < n; i++)
            clips[i] = AudioClip.Create(prefix + (i + 1), 22050, 1, 44100, false);
        return clips;
    }

    // Public instance fields a script declares (its own class and its script bases), as the Inspector shows them.
    static IEnumerable<FieldInfo> Fields(Component c)
    {
        for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                yield return f;
        }
    }

    static readonly Assembly ngui = typeof(UILabel).Assembly;

    // Fills one unset field with a new child named as the field; fields of other kinds are left alone.
    static void Create(Component c, FieldInfo f, GameObject under)
    {
        object value = f.GetValue(c);
        if (value is UnityEngine.Object && (UnityEngine.Object)value)
            return;
        if (f.FieldType == typeof(GameObject))
            f.SetValue(c, Placeholder(under, f.Name));
        else if (typeof(Component).IsAssignableFrom(f.FieldType) && f.FieldType.Assembly == ngui)
        {
            Component w = Go(under, f.Name).AddComponent(f.FieldType);
            var sprite = w as UISprite;
            if (sprite != null)
                sprite.spriteName = f.Name;
            f.SetValue(c, w);
        }
    }

    // An image of the UI whose art is missing: a child with a UISprite named after it.
    static GameObject Placeholder(GameObject parent, string name)
    {
        GameObject go = Go(parent, name);
        go.AddComponent<UISprite>().spriteName = name;
        return go;
    }
}
