/*
 * Represents one playing card as a Unity component, holding its type, weight, two image and name
 * variants and its face-up, selected and choosable state. Create makes inactive copies of a prefab
 * loaded from Resources, and Init marks a card face-down. Refresh pushes all state onto the
 * sprites and text, so it must run after any of that state changes. Flip tweens the card's width
 * to zero and back, revealing the front at the midpoint, while Present and BeDefeated hand off to
 * CardAnimation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Model;
using Holoville.HOTween;

public class Card : MonoBehaviour {
	public int index = 9999;

	public CardType type;
	public int weight = 0;

	public string image1;
	public string image2;

	//status
	public bool hidden = false;
	public bool selected = false;
	

	//UI
	public TextMesh nameText; 

	public string name1;
	public string name2;

	public SpriteRenderer weightSprite;
	public SpriteRenderer bgSprite;
	public SpriteRenderer tileSprite;
	public SpriteRenderer selectSprite;

	public CardAnimation cardAnimMgr;

	public GameObject backGo;
	public GameObject frontGo;

	public SpriteRenderer maskSprite;

	public bool canBeChoose = false;

	public bool keptForBuff = false;
	
	public string backImage = "card-back";

	/// <summary>
	/// Example: weight 3 gives "numbers_3".
	/// </summary>
	public string weightImage {
		get {
			return "numbers_" + this.weight;
		}
	}

	public string image {
		get {
			return this.type == CardType.Card_Blue ? this.image2 : this.image1;
		}
	}

	public string selectImage {
		get {
			return this.type == CardType.Card_Yellow ? "card-selected2" : "card-selected";
		}
	}

	public string frame {
		get {
			// Red maps to card3, Yellow to card2 and Green to card5; every other type, Blue
			// included, falls through to card4.
			return this.type == CardType.Card_Red ? "card3" : (this.type == CardType.Card_Yellow ? "card2" : (this.type == CardType.Card_Green ? "card5" : "card4"));
		}
	}
	
	public int order {
		get {
			// Type dominates the sort key: type value 2 with weight 5 gives 25, and while weights
			// stay within 0 to 9 types never overlap.
			return this.weight + 10 * (int) this.type;
		}
	}

	public string anim1;
	public string anim2;

	public string anim {
		get {
			return this.type == CardType.Card_Blue ? this.anim2 : this.anim1;
		}
	}

	public string comboAnim;
	public Func<Body, Body, bool> canUse;
	public Func<Body, Body, HitResult> effect;

	public Action onRemove = () => {};

	static private float flipTime = 0.1f;

	static public Card cardPrefab;

	static private Action sx;

	static public Card Create() {
		if (Card.cardPrefab == null) {
			// Loaded once and cached in the static field for later calls.
			Card.cardPrefab = Resources.Load<Card>("Card");
		}
		var card = Instantiate(Card.cardPrefab) as Card;
		// Copies start inactive, so the caller must activate them.
		card.gameObject.SetActive(false);
		return card;
	}

	public void Init() {
		this.hidden = true;
		this.Refresh();
	}

	public void Refresh() {
		this.backGo.SetActive(this.hidden);
		this.frontGo.SetActive(!this.hidden);

		this.selectSprite.gameObject.SetActive(this.selected);
		this.selectSprite.sprite = ResHelper.GetSprite(this.selectImage);
		this.bgSprite.sprite = ResHelper.GetSprite(this.frame);
		this.maskSprite.sprite = ResHelper.GetSprite(this.frame);
		this.tileSprite.sprite = ResHelper.GetSprite(this.image);
		this.nameText.text = (this.type == CardType.Card_Blue ? this.name2 : this.name1);
		// Yellow cards show no weight number.
		if (this.type == CardType.Card_Yellow) {
			this.weightSprite.gameObject.SetActive (false);
		} else {
			this.weightSprite.gameObject.SetActive (true);
			this.weightSprite.sprite = ResHelper.GetSprite(this.weightImage);
		}

		// The mask darkens cards that cannot be chosen.
		this.maskSprite.gameObject.SetActive(!this.canBeChoose);

	}

	/// <summary>
	/// Swaps only Green and Blue and leaves other types alone; it does not call Refresh.
	/// </summary>
	public void ChangeMode() {
		if (this.type == CardType.Card_Green) {
			this.type = CardType.Card_Blue;
		}
		else if (this.type == CardType.Card_Blue) {
			this.type = CardType.Card_Green;
		}
	}

	public IEnumerator Present() {
		yield return StartCoroutine(this.cardAnimMgr.Present());
	}

	public IEnumerator BeDefeated() {
		// A kept card yields null rather than a defeat animation.
		if (this.keptForBuff) {
			return null;
		} else {
			return this.cardAnimMgr.BeDefeated();
		}
	}
	
	public IEnumerator Flip() {
		// The tween runs only for a hidden card, but the waits and Refresh below always run.
		if (this.hidden) {
			Sequence seq = new Sequence();
			seq.Append(HOTween.To(this.transform, Card.flipTime, "localScale", new Vector3(0.0f, 1.0f, 1.0f)));
			seq.Append(HOTween.To(this.transform, Card.flipTime, "localScale", Vector3.one));
			seq.Play();
			AudioManager.Play("se-play-card", 1f);
		}
		// Swapping to the front after one flipTime lands at the moment the width reaches zero, and
		// the second wait covers the expand, 0.2 seconds in all.
		yield return new WaitForSeconds(Card.flipTime);
		this.hidden = false;
		this.Refresh();
		yield return new WaitForSeconds(Card.flipTime);
	}

	void OnDestroy() {
		// onRemove starts as an empty lambda, so this call needs no null check unless it is
		// reassigned to null.
		this.onRemove();
	}
}
