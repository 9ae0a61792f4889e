/*
 * Builds an endless horizontal strip of randomly chosen sprites under the cursor transform. Init
 * lays out num bricks with random gaps between minDistance and maxDistance. Move shifts the cursor
 * by x × speed and reuses each brick that has passed the left edge. head marks the brick to check
 * first.
 */
using UnityEngine;

public class Floor : MonoBehaviour {

	public float minDistance;
	public float maxDistance;
	public int num;
	public float speed;

	[System.NonSerialized]
	private Transform[] bricks;
	public Transform cursor;
	public string[] images;
	public int head;

	// Use this for initialization
	void Start () {
		Init();
	}

	public void Init() {
		head = 0;
		cursor.transform.localPosition = Vector3.zero;
		// Bricks are gathered only once, from the cursor's existing children and then from new
		// objects up to num; later calls only re-space them.
		if (bricks == null) {
			bricks = new Transform[num];
			int i = 0;
			foreach (Transform brick in cursor) {
				bricks[i++] = brick;
				brick.GetComponent<SpriteRenderer>().sprite = ResHelper.GetSprite(Utils.Random(images));
			}
			for (; i < bricks.Length; i++) {
				bricks[i] = new GameObject("Brick", typeof(SpriteRenderer)).transform;
				bricks[i].GetComponent<SpriteRenderer>().sprite = ResHelper.GetSprite(Utils.Random(images));
				bricks[i].parent = cursor;
			}
		}
		for (int i = 0; i < bricks.Length; i++) {
			if (i == 0) {
				bricks[i].localPosition = Vector3.zero;
			} else {
				bricks[i].localPosition = bricks[i-1].localPosition + new Vector3(Random.Range(minDistance, maxDistance), 0, 0);
			}
		}
	}

	public void Move(float x) {
		if (bricks == null) {
			return;
		}
		cursor.localPosition += new Vector3(x * speed, 0, 0);
		for (int i = 0; i < bricks.Length; i++) {
			// The scan starts at head and wraps, so with 5 bricks and head 3 it checks 3, 4, 0, 1,
			// 2, stopping at the first brick still at or right of x 0.
			int current = (i + head) % bricks.Length;
			if (cursor.localPosition.x + bricks [current].localPosition.x >= 0) {
				head = current;
				break;
			}
			// The previous brick in the ring is the rightmost one, so the reused brick goes after
			// it.
			int lastBrickIndex = current - 1;
			if (lastBrickIndex == -1) {
				lastBrickIndex = bricks.Length - 1;
			}
			float distance = Random.Range(minDistance, maxDistance);
			// If that brick is also off the left edge, the reused brick restarts at the edge
			// itself.
			if (cursor.localPosition.x + bricks[lastBrickIndex].localPosition.x < 0) {
				bricks[current].GetComponent<SpriteRenderer>().sprite = ResHelper.GetSprite(Utils.Random(images));
				bricks[current].localPosition = new Vector3(-cursor.localPosition.x, 0, 0);
			} else {
				bricks[current].GetComponent<SpriteRenderer>().sprite = ResHelper.GetSprite(Utils.Random(images));
				bricks[current].localPosition = new Vector3(bricks[lastBrickIndex].localPosition.x + distance, 0, 0);
			}
		}
	}
}
