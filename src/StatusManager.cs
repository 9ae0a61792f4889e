/*
 * Tracks timed status effects on the Body on the same object and shows each effect's buff card
 * beside it. AddStatus creates or extends a Status and, while the board is applying a card, moves
 * that card into a buff row. TickStatuses counts turns down and runs each status's per-turn
 * routine, then statuses at zero turns are removed. Benefit types go to buffCards1 under buffPos1,
 * every other type to buffCards2 under buffPos2, and TidyBuffs re-lays both rows after removals.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

[Serializable]
public class Status
{
	public StatusType type;
	/// <summary>
	/// Positive values count down once per tick; a negative value is never decremented or reached
	/// as zero, so that status stays until removed by type, by ClearBenefitStatuses or by clearing
	/// everything.
	/// </summary>
	public int turns;
	public Func<Body, IEnumerator> onTick;
	public Action<Body> onRemove;
	public Card buff;
	/// <summary>
	/// Set by RemoveStatus so onRemove and card teardown run at most once per status.
	/// </summary>
	public bool dead;
}

public class StatusManager : MonoBehaviour
{
	private Body _host;
	public Body host
	{
		get
		{
			if (_host == null)
				_host = GetComponent<Body>();
			return _host;
		}
	}
	public Transform buffPos1;
	public Transform buffPos2;
	public List<Card> buffCards1 = new List<Card>();
	public List<Card> buffCards2 = new List<Card>();
	public List<Status> statuses = new List<Status>();
	
	public void Init() 
	{
		Clear();
	}
	
	/// <summary>
	/// type is unused, so both rows share one layout: x moves 0.6 per slot in the direction of the
	/// host's fame and z 0.5 per slot; index 2 with fame -1 gives (-1.2, 0, -1).
	/// </summary>
	public Vector3 GetBuffPosition(StatusType type, int index)
	{
		float deltaX = 0.6f;
		return new Vector3(deltaX * index * host.fame, 0, -0.5f * index);
	}
	
	public void UpdateStatuses()
	{
		host.Refresh();
	}
	
	public int GetBuffIndex(StatusType type, Card buff)
	{
		List<Card> buffList = IsBenefitStatusType(type) ? buffCards1 : buffCards2;
		return buffList.IndexOf(buff);
	}
	
	public int AddBuffCard(Status status, Card buff)
	{
		status.buff = buff;
		List<Card> buffList = IsBenefitStatusType(status.type) ? buffCards1 : buffCards2;
		buffList.Add(buff);
		return buffList.Count - 1;
	}
	
	/// <summary>
	/// If the status already owns a card, the incoming card flies to that card's slot and is
	/// destroyed when the tween ends, so a status never shows two cards; otherwise it becomes the
	/// status's card in the next free slot.
	/// </summary>
	public void AddBuff(Status status, Card card)
	{
		Debug.LogWarning("Adding Buff");
		int index = 0;
		bool remove = false;
		card.keptForBuff = true;
		if (status.buff != null)
		{
			index = GetBuffIndex(status.type, status.buff);
			remove = true;
		}
		else
		{
			remove = false;
			index = AddBuffCard(status, card);
		}
		card.transform.parent = IsBenefitStatusType(status.type) ? buffPos1 : buffPos2;
		card.nameText.color = new Color(1, 1, 1, 0);
		card.collider.enabled = false;
		Sequence sequence = new Sequence(new SequenceParms().OnComplete(
								() => { if (remove) GameObject.Destroy(card.gameObject); }));
		sequence.Insert(0, HOTween.To(card.transform, 0.25f, "localScale", new Vector3(0.5f, 0.5f, 1)));
		sequence.Insert(0, HOTween.To(card.transform, 0.25f, "localPosition", GetBuffPosition(status.type, index)));
		sequence.Play();
	}
	
	public void TidyBuffs()
	{
		for (int i = 0; i < buffCards1.Count; i++)
		{
			HOTween.To(buffCards1[i].transform, 0.25f, "localPosition", GetBuffPosition(StatusType.Status_AtkUp, i));
		}
		for (int i = 0; i < buffCards2.Count; i++)
		{
			HOTween.To(buffCards2[i].transform, 0.25f, "localPosition", GetBuffPosition(StatusType.Status_AtkDown, i));
		}
	}
	
	public bool CheckStatus(StatusType type)
	{
		return statuses.Exists((status) => { return status.type == type; });
	}
	
	public bool HasBuffStatus()
	{
		return buffCards1.Count > 0;
	}
	
	public IEnumerator PresetStatus(StatusType type)
	{
		Status status = statuses.Find((s) => { return s.type == type; });
		if (status != null && status.buff != null)
		{
			yield return StartCoroutine(status.buff.Present());
		}
	}
	
	/// <summary>
	/// An existing status keeps its callbacks and only has its turns raised to a larger value, and
	/// only when its turns are not negative; onBegin fires only for a new status. FightBack and
	/// Defend never take the applying card.
	/// </summary>
	public IEnumerator AddStatus(StatusType type, int turns, Func<Body, IEnumerator> onTick = null, Action<Body> onRemove = null, Action<Body> onBegin = null)
	{
		Status status = statuses.Find((s) => { return s.type == type; });
		if (status == null) 
		{
			status = new Status { type = type, turns = turns, onTick = onTick, onRemove = onRemove };
			statuses.Add(status);
			if (onBegin != null)
				onBegin(this.host);
			UpdateStatuses();
		}
		else
		{
			if (status.turns >= 0 && turns > status.turns)
				status.turns = turns;
		}
		if (Singleton<Board>.Instance.applyingCard != null && type != StatusType.Status_FightBack && type != StatusType.Status_Defend)
		{
			AddBuff(status, Singleton<Board>.Instance.applyingCard);
		}
		yield break;
	}
	
	/// <summary>
	/// Does not remove the status from statuses; callers do. Non-instant removal plays the card's
	/// defeat routine and destroys it two seconds later.
	/// </summary>
	public void RemoveStatus(Status status, bool instant = false)
	{
		if (status.dead)
			return;
		status.dead = true;
		if (status.onRemove != null)
			status.onRemove(this.host);
		if (status.buff != null)
		{
			List<Card> buffList = IsBenefitStatusType(status.type) ? buffCards1 : buffCards2;
			buffList.Remove(status.buff);
			if (!instant)
			{
				status.buff.keptForBuff = false;
				StartCoroutine(status.buff.BeDefeated());
				Destroy(status.buff.gameObject, 2);
			}
			else
			{
				Destroy(status.buff.gameObject);
			}
		}
	}

	public void RemoveStatus(StatusType type)
	{
		statuses.RemoveAll((Status status) => {
			if (status.type == type)
			{
				RemoveStatus(status);
				return true;
			}
			return false;
		});
		UpdateStatuses();
		TidyBuffs();
	}
	
	public IEnumerator TickStatuses()
	{
		if (host.dead)
			yield break;
		
		// The host is checked before each status because an earlier tick may have killed it; later
		// statuses then keep their turns.
		foreach (var status in statuses)
		{
			if (host.dead)
				break;
			if (status.turns > 0)
				status.turns--;
			if (status.onTick != null)
			{
				if (status.buff != null)
				{
					yield return StartCoroutine(status.buff.Present());
				}
				yield return StartCoroutine(status.onTick(this.host));
			}
		}
		RemoveFinishedStatuses();
	}
	
	/// <summary>
	/// Only turns of exactly zero are removed, so a status created with zero turns goes at the
	/// first call.
	/// </summary>
	public void RemoveFinishedStatuses()
	{
		statuses.RemoveAll((status) => {
			if (status.turns == 0)
			{
				RemoveStatus(status);
				return true;
			}
			return false;
		});
		UpdateStatuses();
		TidyBuffs();
	}
	
	public bool IsBenefitStatusType(StatusType type)
	{
		if (type == StatusType.Status_AtkUp || 
			type == StatusType.Status_DefUp ||
			type == StatusType.Status_DodgeUp ||
			type == StatusType.Status_Haste ||
			type == StatusType.Status_Fate)
		{
			return true;
		}
		return false;
	}
	
	public IEnumerator ClearBenefitStatuses()
	{
		statuses.RemoveAll((status) => {
			if (IsBenefitStatusType(status.type))
			{
				RemoveStatus(status);
				return true;
			}
			return false;
		});
		UpdateStatuses();
		TidyBuffs();
		yield break;
	}
	
	public void RemoveAllStatus()
	{
		statuses.ForEach((status) => {
			RemoveStatus(status); 
		});
		statuses.Clear();
		UpdateStatuses();
	}

	/// <summary>
	/// Destroys cards directly and drops statuses without calling their onRemove callbacks.
	/// </summary>
	public void Clear()
	{
		buffCards1.ForEach((buff) => 
		{
			Destroy(buff.gameObject); });
		buffCards2.ForEach((buff) => 
		{
			Destroy(buff.gameObject); });
		buffCards1.Clear();
		buffCards2.Clear();
		statuses.Clear();
	}
}
