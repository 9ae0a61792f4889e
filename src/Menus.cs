/*
 * Singleton that owns every Menu placed under its transform. It registers each one by object name,
 * stacks them at decreasing z and starts them inactive. NewMenu looks a menu up and clears its
 * state. Show activates it, and Transit dismisses one menu and shows the next. Whenever a menu is
 * enabled or disabled, the next Update picks the CanvasGroup nearest the camera as topGroup. Only
 * topGroup blocks raycasts, and it then receives OnPreFocus, the guide's enter event and OnFocus.
 */
using UnityEngine;
using System.Collections.Generic;

public class Menus : Singleton<Menus> {

    public Menu startMenu;

    public Dictionary<string, Menu> menus = new  Dictionary<string, Menu>();
    public static CanvasGroup topGroup;
    public float zInterval = 50;
    float z;
    // Use this for initialization
    void Awake() {
        z = 0;
        foreach(Transform child in transform) {
            Menu m = child.GetComponent<Menu>();
            if(m != null) {
                menus[m.name] = m;
                // Menus are spaced along z. With zInterval 50 and depths 0, 0 and 20, they sit at
                // 0, -50 and -100, and the next one would sit at -120.
                m.transform.localPosition = new Vector3(0,0,z);
                if(m.depth == 0) {
                    z-=zInterval;
                } else {
                    z-=m.depth;
                }
                m.gameObject.SetActive(false);
            }
        }
    }

    void Start() {
        Show(startMenu);
    }

    static bool needUpdateCanvasGroup = false;

    public static T NewMenu<T>(string name) where T:Component {
        // The dictionary indexer throws for an unknown name. A menu that is already active is
        // refused with null.
        var menu = Instance.menus[name];
        if(menu.gameObject.activeSelf) {
            Debug.LogError("Menu " + name + " is actived");
            return null;
        }
        menu.Clear();
        return menu.GetComponent<T>();
    }

    public static T NewMenu<T>() where T:Component {
        // This overload returns the first registered menu carrying T and clears it, without
        // checking whether it is active.
        foreach(var menu in Instance.menus.Values) {
            var m = menu.GetComponent<T>();
            if(m!=null) {
                menu.Clear();
                return m;
            }
        }
        return null;
    }

    public static T GetPrevMenu<T>() where T:Component {
        foreach(var menu in Instance.menus.Values) {
            var m = menu.GetComponent<T>();
            if(m!=null) {
                return m;
            }
        }
        return null;
    }

    public static Menu GetPrevMenu(string name) {
        var menu = Instance.menus[name];
        if(menu.gameObject.activeSelf) {
            Debug.LogError("Menu " + name + " is actived");
            return null;
        }
        return menu;
    }

    public static Menu NewMenu(string name) {
        var menu = Instance.menus[name];
        if(menu.gameObject.activeSelf) {
            Debug.LogError("Menu " + name + " is actived");
            return null;
        }
        menu.Clear();
        return menu;
    }

    public static void Transit(Menu fromMenu, Menu toMenu, bool forward = true) {
        // A forward transit records the source as prevMenu, which is the menu that Back returns to
        // later.
        if(forward && toMenu!=null) toMenu.prevMenu = fromMenu;
        Dismiss(fromMenu);
        if(toMenu!=null)
            Show(toMenu);
    }

    public static void Show(GameObject menu) {
        menu.SetActive(true);
    }

    public static void Show(Component menu) {
        Show(menu.gameObject);
    }

    public static void Dismiss(Menu menu) {
        menu.Dimiss();
    }

    public static void UpdateCanvasGroup() {
        // Requests are only flagged here, so several menus enabling or disabling in one frame
        // cause a single recompute.
        needUpdateCanvasGroup = true;
    }

    public static void DoUpdateCanvasGroup() {
        needUpdateCanvasGroup = false;
        // FindObjectsOfType returns only active objects, so hidden menus are never candidates.
        var groups = FindObjectsOfType<CanvasGroup>();
        topGroup = null;
        foreach(var group in groups) {
            // The lowest z value wins. Awake places later children at more negative z, so they end
            // up in front.
            if(topGroup == null || topGroup.transform.position.z > group.transform.position.z)
                topGroup = group;
            group.blocksRaycasts = false;
        }
        if(topGroup != null) {
            topGroup.blocksRaycasts = true;
            topGroup.SendMessage("OnPreFocus",SendMessageOptions.DontRequireReceiver);
            GuideDefines.onEnterMenu.Invoke(topGroup.gameObject);
            topGroup.SendMessage("OnFocus",SendMessageOptions.DontRequireReceiver);
        }
    }

    void Update() {
        if(needUpdateCanvasGroup) {
            DoUpdateCanvasGroup();
        }
    }

}
