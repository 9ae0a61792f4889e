using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The card duel of one round: the hero's hand (cm1) against the target's (cm2, chosen by its AI).
/// Turns run until a body dies, then onBoardDone. A turn: guide points, statuses tick, both hands
/// fill, the AI and then the player choose (the fight button confirms), the weights and combos
/// decide the duel, the phases set by CardsManager.AssignAction run in order, each waiting for
/// AnimHelper.boardAnim to drop to zero, and the chosen cards are cleared.
/// </summary>
public class Board : Singleton<Board> {
	public CardsManager cm1;
	public CardsManager cm2;
	public Action onBoardDone;
	/// <summary>
	/// The card whose effect is applying; a status it adds keeps the card as its buff.
	/// </summary>
	public Card applyingCard;
	/// <summary>
	/// Guides set it to hold the turn before the fight.
	/// </summary>
	public bool waiting;
	public bool playing;
	public int turn;

	void Awake() {
		cm1.targetMgr = cm2;
		cm2.targetMgr = cm1;
		cm2.auto = true;
		CardsManager.onCardsChoose = OnCardsChoose;
		// The fields meet halfway (duelY); the winner goes on by winY, the loser falls back by lostY.
		cm1.SetPos(0, -0.9f, 0.6f, 1.5f, -1.2f, -0.2f);
		cm2.SetPos(0, 1.5f, -0.6f, -1.5f, 1.2f, 0.8f);
		cm1.fightButton.GetComponent<tk2dUIItem>().OnClickUIItem += item => cm1.ChooseDone();
	}

	// Leaving a battle mid-choice hides the game, and with it ends the turn that showed the selector.
	void OnDisable() {
		cm1.modeSelector.gameObject.SetActive(false);
	}

	bool over { get { return cm1.host.dead || cm2.host.dead; } }

	public void StartBoard() {
		StartCoroutine(Play());
	}

	IEnumerator Play() {
		playing = true;
		turn = 0;
		AnimHelper.boardAnim = 0;
		while (!over) {
			yield return StartCoroutine(Turn());
		}
		yield return StartCoroutine(WaitAnim());
		playing = false;
		if (onBoardDone != null) {
			onBoardDone();
		}
	}

	IEnumerator Turn() {
		turn++;
		GuideDefines.onNewTurn();
		GuideDefines.pNewTurn.Apply(gameObject);
		GuideDefines.pNewTurn2.Apply(gameObject);
		yield return StartCoroutine(cm1.host.statusManager.TickStatuses());
		yield return StartCoroutine(cm2.host.statusManager.TickStatuses());
		yield return StartCoroutine(WaitAnim());
		if (over) {
			yield break;
		}
		yield return StartCoroutine(Phase(cm => cm.FillCards, true));

		// The AI picks first, face down, then the player picks until the fight button confirms.
		cm2.ChooseCards();
		StartCoroutine(cm2.AdvanceCards());
		cm1.modeSelector.gameObject.SetActive(true);
		cm1.ChooseCards();
		cm1.UpdateCardsColor();
		GuideDefines.pChooseCard.Apply(gameObject);
		while (!cm1.done) {
			yield return null;
		}
		cm1.modeSelector.gameObject.SetActive(false);
		GuideDefines.pBeforeFight.Apply(gameObject);
		while (waiting) {
			yield return null;
		}

		foreach (var cm in new[] { cm1, cm2 }) {
			cm.SortChosen();
			cm.RemoveChosenFromHost();
		}
		yield return StartCoroutine(Phase(cm => cm.FieldCards, true));
		yield return StartCoroutine(Phase(cm => cm.MergeCards, true));

		// Green and red cards duel: the greater weight wins, a tie wins for neither, and a side
		// whose opponent plays yellow or blue wins unopposed. Yellow and blue take effect anyway.
		cm1.CalcWeight();
		cm2.CalcWeight();
		bool d1 = Duels(cm1), d2 = Duels(cm2);
		cm1.AssignAction(d1 && (!d2 || cm1.weight > cm2.weight), cm2.isCombo);
		cm2.AssignAction(d2 && (!d1 || cm2.weight > cm1.weight), cm1.isCombo);

		yield return StartCoroutine(Phase(cm => cm.specialPhaseAction, false));
		yield return StartCoroutine(Phase(cm => cm.weightPhaseAction, true));
		yield return StartCoroutine(Phase(cm => cm.duelPhaseAction, true));
		yield return StartCoroutine(Phase(cm => cm.attackPhaseAction, false));
		yield return StartCoroutine(Phase(cm => cm.endPhaseAction, true));
		yield return StartCoroutine(DefeatChosenCards());
		yield return StartCoroutine(WaitAnim());

		applyingCard = null;
		foreach (var cm in new[] { cm1, cm2 }) {
			cm.ClearChosenCards();
			cm.ResetFieldPos();
			cm.weightText.gameObject.SetActive(false);
		}
	}

	static bool Duels(CardsManager cm) {
		return cm.type == Model.CardType.Card_Green || cm.type == Model.CardType.Card_Red;
	}

	/// <summary>
	/// Runs one phase of both sides, together or the hero's first, then waits for the board's
	/// animations. Once a body is dead the phases left are skipped.
	/// </summary>
	IEnumerator Phase(Func<CardsManager, Func<IEnumerator>> phase, bool together) {
		var running = new List<Coroutine>();
		foreach (var cm in new[] { cm1, cm2 }) {
			var action = phase(cm);
			if (action == null || over) {
				continue;
			}
			var c = cm.StartCoroutine(action());
			if (together) {
				running.Add(c);
			} else {
				yield return c;
				yield return StartCoroutine(WaitAnim());
			}
		}
		foreach (var c in running) {
			yield return c;
		}
		yield return StartCoroutine(WaitAnim());
	}

	IEnumerator WaitAnim() {
		while (AnimHelper.boardAnim > 0) {
			yield return null;
		}
	}

	void OnCardsChoose(CardsManager cm) {
		// An AI that found nothing to its liking plays its first card.
		if (cm.chosenCards.Count == 0 && cm.host.cards.Count > 0) {
			cm.chosenCards.Add(cm.host.cards[0]);
		}
		cm.done = true;
		cm.locked = true;
		if (!cm.auto) {
			cm.UpdateCardsColor();
		}
	}

	/// <summary>
	/// Plays the clean-up (defeat) animation each side has set, once: a hit calls it as it lands.
	/// </summary>
	public IEnumerator DefeatChosenCards() {
		var list = new List<IEnumerator>();
		foreach (var cm in new[] { cm1, cm2 }) {
			if (cm.cleanAction != null) {
				list.Add(cm.cleanAction());
				cm.cleanAction = null;
			}
		}
		yield return AnimHelper.PlayIEnumerators(list.ToArray());
	}
}
