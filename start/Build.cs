/*
 * Builds scene objects in code: Obj and UIObj create a GameObject, parent it and set its local
 * position through Place, and the other helpers add one component on top. Art keeps one blank
 * sprite per name, which Sprite, Image and Button put on their renderers. Menu builds a menu
 * object with a CanvasGroup and a "Content" child. Prefab hands an object to
 * Engine.RegisterResource under a path.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Small helpers the scene builders use to make, in code, the objects the engine's scene and
/// prefab files would hold. Art is a blank placeholder sprite named as the code asks.
/// </summary>
public static class Build
{
    /// <summary>
    /// Art fills this cache, so each sprite name gives the same Sprite object on every call for the
    /// life of the program.
    /// </summary>
    static Dictionary<string, Sprite> arts = new Dictionary<string, Sprite>();

    public static GameObject Obj(string name, Transform parent = null, float x = 0, float y = 0, float z = 0)
    {
        var go = new GameObject(name);
        Place(go, parent, x, y, z);
        return go;
    }

    static GameObject UIObj(string name, Transform parent, float x, float y)
    {
        var go = new GameObject(name, typeof(RectTransform));
        Place(go, parent, x, y, 0);
        return go;
    }

    static void Place(GameObject go, Transform parent, float x, float y, float z)
    {
        if (parent != null)
        {
            // Passing false keeps the object's local values instead of its world position; the
            // position below is then set in the parent's space.
            go.transform.SetParent(parent, false);
        }
        go.transform.localPosition = new Vector3(x, y, z);
    }

    public static T Add<T>(string name, Transform parent = null, float x = 0, float y = 0, float z = 0) where T : Component
    {
        return Obj(name, parent, x, y, z).AddComponent<T>();
    }

    public static Sprite Art(string spriteName)
    {
        Sprite sprite;
        if (!arts.TryGetValue(spriteName, out sprite))
        {
            sprite = new Sprite { name = spriteName };
            arts[spriteName] = sprite;
        }
        return sprite;
    }

    public static SpriteRenderer Sprite(string name, Transform parent, string spriteName, float x = 0, float y = 0)
    {
        var renderer = Add<SpriteRenderer>(name, parent, x, y);
        renderer.sprite = Art(spriteName);
        return renderer;
    }

    public static BoxCollider Box(GameObject go, float w = 1, float h = 1)
    {
        var box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(w, h, 0.1f);
        return box;
    }

    public static Image Image(string name, Transform parent, string spriteName, float x = 0, float y = 0)
    {
        var image = UIObj(name, parent, x, y).AddComponent<Image>();
        image.sprite = Art(spriteName);
        return image;
    }

    public static Button Button(string name, Transform parent, float x, float y, UnityEngine.Events.UnityAction onClick = null)
    {
        // The button's image is looked up by the button's own name, so Button("OK", ...) shows
        // Art("OK").
        var button = Image(name, parent, name, x, y).gameObject.AddComponent<Button>();
        if (onClick != null)
        {
            button.onClick.AddListener(onClick);
        }
        return button;
    }

    public static tk2dUIItem Tk2dButton(string name, Transform parent, float x, float y)
    {
        var go = Obj(name, parent, x, y);
        // The box defaults to 1 by 1, 0.1 deep.
        Box(go);
        return go.AddComponent<tk2dUIItem>();
    }

    public static TextMesh TextMesh(string name, Transform parent, float x = 0, float y = 0)
    {
        return Add<TextMesh>(name, parent, x, y);
    }

    public static Text UIText(string name, Transform parent, float x = 0, float y = 0)
    {
        return UIObj(name, parent, x, y).AddComponent<Text>();
    }

    public static T Menu<T>(string name, Transform menus) where T : Component
    {
        var go = UIObj(name, menus, 0, 0);
        go.AddComponent<CanvasGroup>();
        // An existing Menu is reused. Otherwise, when T derives from Menu, T itself is added as
        // the menu, so the line after returns it without adding a second one. Any other T gets a
        // plain Menu next to it; for example, Menu<RuneMenu> adds a Menu and then a RuneMenu.
        var menu = go.GetComponent<global::Menu>() ?? (typeof(global::Menu).IsAssignableFrom(typeof(T)) ? (global::Menu)(object)go.AddComponent<T>() : go.AddComponent<global::Menu>());
        menu.content = UIObj("Content", go.transform, 0, 0).transform;
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    public static void Prefab(string path, GameObject go)
    {
        Engine.RegisterResource(path, go);
    }
}
