// Stands in for 2D Toolkit (tk2d): sprites, text meshes, camera and scroll parts as plain state holders; UI items and their manager.
using System;
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour { }

public class tk2dBaseSprite : MonoBehaviour
{
	public Color color = Color.white;
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dSlicedSprite : tk2dBaseSprite
{
	public Vector2 dimensions;
}

public class tk2dClippedSprite : tk2dBaseSprite
{
	public Rect ClipRect = new Rect(0, 0, 1, 1);
}

public class tk2dTextMesh : MonoBehaviour
{
	public string text = "";
	public Color color = Color.white;
}

public class tk2dCameraSettings
{
	public float orthographicPixelsPerMeter = 100;
}

public class tk2dCamera : MonoBehaviour
{
	public tk2dCameraSettings CameraSettings = new tk2dCameraSettings();

	public static tk2dCamera Instance { get { return FindObjectOfType<tk2dCamera>(); } }
}

public class tk2dUIScrollbar : MonoBehaviour
{
	public float scrollBarLength, thumbLength;
	public Transform thumbTransform;
}

public class tk2dUIScrollableArea : MonoBehaviour
{
	public tk2dUIScrollbar scrollBar;
	public float VisibleAreaLength, ContentLength;
}

public class tk2dUIItem : MonoBehaviour
{
	[field: NonSerialized] public event Action OnClick;
	[field: NonSerialized] public event Action<tk2dUIItem> OnClickUIItem;
	public GameObject sendMessageTarget;
	public string SendMessageOnClickMethodName = "";

	// What a tap on the item does: both click events, then the configured message.
	public void SimulateClick()
	{
		if (OnClick != null) OnClick();
		if (OnClickUIItem != null) OnClickUIItem(this);
		if (sendMessageTarget != null && SendMessageOnClickMethodName != "")
			sendMessageTarget.SendMessage(SendMessageOnClickMethodName, SendMessageOptions.DontRequireReceiver);
	}
}

public class tk2dUIManager : MonoBehaviour
{
	static tk2dUIManager instance;

	public static tk2dUIManager Instance
	{
		get
		{
			if (instance == null) instance = FindObjectOfType<tk2dUIManager>();
			if (instance == null) instance = new GameObject("tk2dUIManager").AddComponent<tk2dUIManager>();
			return instance;
		}
	}

	// The nearest (smallest z) active item whose enabled collider covers the point; screen xy == world xy.
	public tk2dUIItem RaycastForUIItem(Vector2 screenPos)
	{
		tk2dUIItem best = null;
		float z = float.MaxValue;
		foreach (var item in FindObjectsOfType<tk2dUIItem>())
		{
			var c = item.GetComponent<Collider>();
			if (!item.gameObject.activeInHierarchy || c == null || !c.enabled) continue;
			Bounds b = c.bounds;
			if (screenPos.x < b.min.x || screenPos.x > b.max.x || screenPos.y < b.min.y || screenPos.y > b.max.y || b.min.z >= z) continue;
			best = item;
			z = b.min.z;
		}
		return best;
	}
}
