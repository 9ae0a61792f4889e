/*
 * Builds the opponent Body under content, mirrored to face the hero, and links it to the card
 * manager and its buff rows; Clear tears it down again.
 */
using UnityEngine;

public class Target : MonoBehaviour 
{
	public HeroInfo info;
	public CardsManager cm;
	public Body body;
	public Transform content;

	public void Init()
	{
		Clear();
		content.transform.localPosition = Vector3.zero;
		body = Body.Create();
		body.transform.parent = content;
		body.transform.localPosition = Vector3.zero;
		body.info = info;
		// A fame of -1 makes the status manager lay buff cards out in the negative x direction.
		body.fame = -1;
		body.Init();
		cm.SetHost(body);
		cm.Init();
		body.statusManager.buffPos1 = cm.buffPos1;
		body.statusManager.buffPos2 = cm.buffPos2;
		Vector3 heroBonePos = Singleton<Game>.Instance.hero.bonePos.position;
		// Mirrors the hero's bone x so both figures sit symmetrically.
		body.bonePos.position = new Vector3(-heroBonePos.x, heroBonePos.y, heroBonePos.z);
	}
	
	public bool isShop()
	{
		return ((bool)body.info.isShop);
	}
	
	/// <summary>
	/// Does nothing when no body exists, so Init can call it first.
	/// </summary>
	public void Clear()
	{
		if (body != null)
		{
			cm.Clear();
			body.statusManager.Clear();
			ResHelper.DespawnBone(body.bone);
			Destroy(body.gameObject);
			body = null;
			cm.SetHost(null);
		}
	}
}
