/*
 * Does what a scene or prefab file does for the references the builders leave unset: each
 * serialized field of a game script that is still null gets a child named after the field
 * (holding the engine component the field asks for), a blank art asset named after the field,
 * or, for a field typed as one of the game's own components, that component's instance in the
 * same scene or prefab. [HideInInspector] fields are left to the scripts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Called by Assets for each prefab and by Scenes.Finish for each scene's roots.
/// </summary>
static class Loader
{
    /// <summary>
    /// A component counts as a game script when its type comes from the same assembly as Global.
    /// </summary>
    static readonly Assembly game = typeof(Global).Assembly;

    public static void Fill(params GameObject[] roots)
    {
        // Components are collected once, inactive ones included. Children that Fill itself creates
        // are not in this list, so their fields are not filled in turn.
        var all = roots.SelectMany(r => r.GetComponentsInChildren<Component>(true)).ToList();
        foreach (var component in all.Where(c => c.GetType().Assembly == game))
        {
            // Walks from the component's type up through its game base types and stops at the
            // first engine type. DeclaredOnly makes each step return just that type's own fields,
            // private ones included.
            for (Type t = component.GetType(); t != null && t.Assembly == game; t = t.BaseType)
            {
                var flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                foreach (var field in t.GetFields(flags))
                {
                    // A field counts as serialized when it is public or marked [SerializeField],
                    // unless it is also marked [HideInInspector].
                    bool serialized = (field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsDefined(typeof(HideInInspector));
                    object current = field.GetValue(component);
                    // Fills a field only when it holds null or an engine Object that compares
                    // equal to null, such as a destroyed one. Fields already set are kept.
                    if (!serialized || !(current == null || current is Object o && o == null))
                    {
                        continue;
                    }
                    object value = ValueFor(field.FieldType, field.Name, component, all);
                    // When no value can be made, for example for a string or list field, the field
                    // is left as it was.
                    if (value != null)
                    {
                        field.SetValue(component, value);
                    }
                }
            }
        }
    }

    static object ValueFor(Type type, string name, Component owner, List<Component> all)
    {
        // GameObject and Transform are checked before Component, since Transform is itself a
        // Component and would otherwise fall into that branch.
        if (type == typeof(GameObject))
        {
            return Build.Go(name, owner.transform);
        }
        if (typeof(Transform).IsAssignableFrom(type))
        {
            return Build.Go(name, owner.transform).transform;
        }
        if (typeof(Component).IsAssignableFrom(type))
        {
            // A field typed as a game component gets the first instance of that type among the
            // collected components. A GameManager field gets the scene's GameManager, and with
            // none the field stays unset.
            if (type.Assembly == game)
            {
                return all.FirstOrDefault(c => type.IsInstanceOfType(c));
            }
            // An engine component gets a new child named after the field. A Text field called
            // scoreText, for example, gets a child scoreText holding a Text.
            return Build.Child(type, owner.transform, name);
        }
        if (type == typeof(Sprite) || type == typeof(AudioClip) || type == typeof(TMP_FontAsset) || type == typeof(Font))
        {
            // Art assets come from Build.Asset by type and field name, so two fields of the same
            // type and name share one blank asset.
            return Build.Asset(type, name);
        }
        return null;
    }
}

/// <summary>Small helpers the scene and prefab builders share.</summary>
static class Build
{
    /// <summary>
    /// The parent is set with worldPositionStays false, so the new object keeps its local defaults
    /// under the parent. The active state is applied last.
    /// </summary>
    public static GameObject Go(string name, Transform parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null)
        {
            go.transform.SetParent(parent, false);
        }
        go.SetActive(active);
        return go;
    }

    public static Component Child(Type type, Transform parent, string name)
    {
        var go = Go(name, parent);
        // A Selectable gets an Image on its object before the Selectable itself is added.
        if (typeof(Selectable).IsAssignableFrom(type))
        {
            go.AddComponent<Image>();
        }
        var component = go.AddComponent(type);
        if (type == typeof(TextMesh))
        {
            // A TextMesh gets a MeshRenderer beside it.
            go.AddComponent<MeshRenderer>();
        }
        // An InputField gets a child Text named name + "Text" as its textComponent. BackgroundHex,
        // for example, gets BackgroundHexText.
        if (type == typeof(InputField))
        {
            ((InputField)component).textComponent = Child<Text>(go.transform, name + "Text");
        }
        return component;
    }

    public static T Child<T>(Transform parent, string name) where T : Component
    {
        return (T)Child(typeof(T), parent, name);
    }

    public static T Add<T>(GameObject go, Action<T> setup = null) where T : Component
    {
        var component = go.AddComponent<T>();
        setup?.Invoke(component);
        return component;
    }

    public static Text Text(Transform parent, string name, string text = "")
    {
        var label = Child<Text>(parent, name);
        label.text = text;
        return label;
    }

    public static Button Button(Transform parent, string name, params Action[] onClick)
    {
        var button = Child<Button>(parent, name);
        foreach (var action in onClick)
        {
            // Each action is wrapped and added in argument order, so on click the actions run in
            // that order. Scenes relies on this to vibrate before acting.
            button.onClick.AddListener(() => action());
        }
        return button;
    }

    static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

    /// <summary>A blank named art asset (sprite, clip, font), one per name.</summary>
    public static Object Asset(Type type, string name)
    {
        // The key joins type name and asset name, as in "Sprite:lock", so a sprite and a font with
        // the same name stay separate.
        string key = type.Name + ":" + name;
        // A cached entry that now compares equal to null is replaced by a new blank asset.
        if (!assets.TryGetValue(key, out var asset) || asset == null)
        {
            // TMP_FontAsset is a ScriptableObject and is made through CreateInstance. Other types
            // go through Activator and need a public parameterless constructor.
            asset = type == typeof(TMP_FontAsset) ? ScriptableObject.CreateInstance<TMP_FontAsset>() : (Object)Activator.CreateInstance(type);
            asset.name = name;
            if (asset is Font font)
            {
                // A font gets its own material, named after the font.
                font.material = new Material { name = name + " material" };
            }
            assets[key] = asset;
        }
        return asset;
    }

    public static Sprite Sprite(string name)
    {
        return (Sprite)Asset(typeof(Sprite), name);
    }

    public static void ClearAssets()
    {
        assets.Clear();
    }

    /// <summary>Sets a private serialized field, as the Inspector would.</summary>
    public static void Set(object target, string field, object value)
    {
        // GetField on the runtime type finds public fields and private fields declared on that
        // type, but not private fields of base classes. The field must exist.
        var info = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        // An int given for an enum field is converted to that enum, as with 0 or 1 for _mailType.
        // Other values are set as given.
        info.SetValue(target, info.FieldType.IsEnum && !(value is Enum) ? Enum.ToObject(info.FieldType, value) : value);
    }
}
