using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/// <summary>
/// Shows volume items of its grid, calls onUpdate for each, passes taps on items to onTap (or
/// selects the item when no one listens) and keeps one selected index.
/// </summary>
public class UIGridWindow : MonoBehaviour {
    public UIGrid grid;
    public int volume;
    public System.Action<Transform, int, UIGridWindow> onUpdate;
    public System.Action<Transform, int, UIGridWindow> onTap;
    public System.Action<Transform, int, UIGridWindow> onSelect;
    List<int> selections = new List<int>();

    public void Refresh() {
        grid.Enlarge(volume);
        UpdateItems();
    }

    void UpdateItems() {
        for (int i = 0; i < volume && i < grid.items.Count; i++) {
            var item = grid.items[i];
            var tap = item.GetComponent<UIGridItem>() ?? item.gameObject.AddComponent<UIGridItem>();
            tap.window = this;
            if (onUpdate != null) onUpdate(item, i, this);
        }
    }

    public void Tap(Transform item) {
        int index = grid.items.IndexOf(item);
        if (onTap != null) onTap(item, index, this);
        else Select(item, index);
    }

    public void Select(int index) {
        Select(grid.GetItem(index), index);
    }

    public void Select(Transform item, int index) {
        selections.Clear();
        selections.Add(index);
        UpdateItems();
        if (onSelect != null) onSelect(item, index, this);
    }

    public bool IsSelected(Transform item) {
        return selections.Contains(grid.items.IndexOf(item));
    }

    public void ClearSelections() {
        selections.Clear();
        UpdateItems();
    }
}

/// <summary>
/// Added by UIGridWindow to its items so a tap on an item reaches the window.
/// </summary>
public class UIGridItem : MonoBehaviour, IPointerClickHandler {
    public UIGridWindow window;

    public void OnPointerClick(PointerEventData eventData) {
        window.Tap(transform);
    }
}
