using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A row of items cellWidth apart. Enlarge clones the template (or the first item) until there are
/// enough items, lays them out again and shows only the first n.
/// </summary>
public class UIGrid : MonoBehaviour {
    public float cellWidth = 1;
    public Transform template;
    public List<Transform> items = new List<Transform>();

    public void Enlarge(int n) {
        while (items.Count < n) {
            var item = ((GameObject)Instantiate((template != null ? template : items[0]).gameObject)).transform;
            item.parent = transform;
            item.localScale = Vector3.one;
            items.Add(item);
        }
        for (int i = 0; i < items.Count; i++) {
            items[i].localPosition = new Vector3(i * cellWidth, 0, 0);
            items[i].gameObject.SetActive(i < n);
        }
    }

    public Transform GetItem(int index) {
        return items[index];
    }

    public T GetItem<T>(int index) where T : Component {
        return items[index].GetComponent<T>();
    }
}
