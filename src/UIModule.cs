/*
 * Tags a component as a themed background or foreground and names its component type, so
 * ThemeSelector can file it in the matching list. Only modules with dynamicUI register themselves:
 * they join on Start, ask for a refresh, and leave on OnDestroy.
 */
using System;
using UnityEngine;

public class UIModule : MonoBehaviour
{
    [Serializable]
    public enum Type
    {
        foreground,
        background
    }

    [Serializable]
    public enum ComponentType
    {
        text,
        image,
        spriteRenderer,
        textMesh,
        textMeshPro,
        textMeshProUGUI,
    }

    public Type type;
    public ComponentType componentType;
    public bool dynamicUI = false;

    void Start()
    {
        if (dynamicUI)
        {
            AddToThemeSelector();
        }
    }

    void OnDestroy()
    {
        if (dynamicUI)
        {
            RemoveFromThemeSelector();
        }
    }

    public void AddToThemeSelector()
    {
        var themeSelector = Global.instance.themes;
        if (themeSelector != null)
        {
            themeSelector.AddModule(this);
            themeSelector.Refresh();
        }
    }

    public void RemoveFromThemeSelector()
    {
        var themeSelector = Global.instance.themes;
        if (themeSelector != null)
        {
            themeSelector.RemoveModule(this);
        }
    }

    /// <summary>
    /// Fetches the sibling component of type T. ThemeSelector calls it with the element type of the
    /// list that matches componentType.
    /// </summary>
    public T Get<T>()
    {
        return (T)Convert.ChangeType(GetComponent<T>(), typeof(T));
    }
}
