/*
 * Runs one side's hand in a card duel. FillCards deals cards from the host's list into a fanned
 * deck. The player (once unlocked) or the AI then picks cards into chosenCards, and CalcWeight
 * derives the play's weight and any combo. AssignAction fills the phase delegates that an outside
 * driver runs as coroutines; they reveal the cards, animate the field card group and apply effects
 * to targetMgr.host. SetPos must run before the duel animations because it sets the field start
 * point and the travel times, and onCardsChoose fires once a choice is final.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using System;

public class CardsManager : MonoBehaviour {
    /// <summary>
    /// Number of green cards the AI tries to take in AIChooseCards.
    /// </summary>
    public static int MaxChosenCardNum = 3;

    public static int[][] comboWeight = new[]{
        new[] { 3, 6, 7, 33 }, new[] { 2, 5, 9, 32 }, new[] { 1, 4, 8, 31 }
    };
    /// <summary>
    /// CalcWeight resets every phase delegate to null and AssignAction appends to them with +=, so
    /// CalcWeight has to run before AssignAction each turn; cleanAction is set later by
    /// AttackAction or YellowWin.
    /// </summary>
    public Func<IEnumerator> specialPhaseAction;
    public Func<IEnumerator> weightPhaseAction;
    public Func<IEnumerator> duelPhaseAction;
    public Func<IEnumerator> attackPhaseAction;
    public Func<IEnumerator> endPhaseAction;
    public Func<IEnumerator> cleanAction;
    public TextMesh weightText;
    public TextMesh cardNameText;

    /// <summary>
    /// True once the choice is final; UpdateCardsColor then clears selection highlights and hides
    /// the fight button.
    /// </summary>
    public bool done;
    public static Action<CardsManager> onCardsChoose;
    public Body host;
    public Body target;
    /// <summary>
    /// When true, ChooseCards runs the AI pick instead of unlocking clicks.
    /// </summary>
    public bool auto;
    /// <summary>
    /// When true, every green or blue card in the hand is shown as blue; it follows modeSelector
    /// option 1.
    /// </summary>
    public bool bMode;
    /// <summary>
    /// Hidden hands are dealt without flipping, SortCards skips its animation, and CalcWeightAction
    /// reveals the weight card by card.
    /// </summary>
    public bool hidden;
    /// <summary>
    /// While true, HandleOnClickCardItem ignores clicks; Clear and Init set it, and ChooseCards
    /// clears it for a human player.
    /// </summary>
    public bool locked;
    public ModelSelector modeSelector;
    public Transform startPos;
    public Transform deckPos;
    public Transform fieldPos;
    public Transform buffPos1;
    public Transform buffPos2;
    public Transform center;
    public GameObject fightButton;
    public List<Card> chosenCards = new List<Card>();
    public CardsManager targetMgr;
    public int weight;
    [NonSerialized]
    public ComboInfo comboinfo;
    public float maxCardDistance = 1.0f;
    public float fieldCardDistance = 1.5f;
    public float maxDeckLength = 5.0f;

    static float duelSpeed = 5.0f;
    /// <summary>
    /// _fieldV3 and the Y offsets and times below are filled by SetPos and read by DuelAction,
    /// GetItemPos and ResetFieldPos.
    /// </summary>
    private Vector3 _fieldV3;
    private float _duelY;
    private float _winY;
    private float _lostY;
    private float _duelTime;
    private float _winTime;
    private float _lostTime;
    /// <summary>
    /// Set by AssignAction; a blue play always counts as a full loss here.
    /// </summary>
    public bool duelwin;
    public bool fullLose;

    
    /// <summary>
    /// Spacing shrinks so the whole deck spans maxDeckLength - 1, capped at maxCardDistance: with
    /// 5.0 and 9 cards, 4/8 = 0.5; with 3 cards, 4/2 = 2 is capped to 1.0. With one card the float
    /// division by zero gives infinity, so the cap applies.
    /// </summary>
    public float cardDistance {
        get {
            return Mathf.Min((maxDeckLength - 1) / (host.cards.Count - 1), maxCardDistance);
        }
    }

    /// <summary>
    /// Reads the first chosen card, so it needs at least one card in chosenCards.
    /// </summary>
    public Model.CardType type {
        get {
            return card.type;
        }
    }

    public bool isCombo {
        get {
            return comboinfo != null;
        }
    }

    Card card {
        get {
            return chosenCards[0];
        }
    }

    /// <summary>
    /// Clears the phase delegates and combo, then starts from the first card's weight, which
    /// non-green plays keep. For green, three cards with no Ban status are encoded as a number,
    /// e.g. weights 3, 5, 7 give 357, and looked up with host.info.GetCombo. A match's weight
    /// replaces the total; otherwise the weight is the sum of all chosen cards.
    /// </summary>
    public void CalcWeight() {
        specialPhaseAction = null;
        weightPhaseAction = null;
        duelPhaseAction = null;
        attackPhaseAction = null; 
        endPhaseAction = null;
        cleanAction = null;
        comboinfo = null;
        weight = card.weight;
        if (type == Model.CardType.Card_Green) {
            if (chosenCards.Count == 3) {
                if (!host.statusManager.CheckStatus(StatusType.Status_Ban)) {
                    int combo = chosenCards[0].weight * 100 + chosenCards[1].weight * 10 + chosenCards[2].weight;
                    comboinfo = host.info.GetCombo(combo);
                    if (comboinfo != null) {
                        weight = comboinfo.weight;
                        Debug.Log("Combo:" + comboinfo.name);
                        return;
                    }
                }
            }
            weight = 0;
            chosenCards.ForEach(card => weight += card.weight);
        }
    }

    /// <summary>
    /// Same combo lookup as CalcWeight but leaves weight alone; when there are not three cards or
    /// Ban is active, comboinfo keeps its previous value instead of being cleared.
    /// </summary>
    void CalcCombo() {
        if (chosenCards.Count == 3) {
            if (!host.statusManager.CheckStatus(StatusType.Status_Ban)) {
                int combo = chosenCards[0].weight * 100 + chosenCards[1].weight * 10 + chosenCards[2].weight;
                comboinfo = host.info.GetCombo(combo);
                if (comboinfo != null) {
                    Debug.Log("Combo:" + comboinfo.name);
                    return;
                }
            }
        }
    }

    void Start() {
        if (modeSelector != null) {
            // Each toggle re-reads the mode and recolours the hand at once.
            modeSelector.onToggle += () => {
                bMode = modeSelector.selected == 1;
                UpdateCardsColor();
            };
        }

    }

    /// <summary>
    /// fieldX and fieldY are absolute world coordinates, while the duel, win and lost values are
    /// relative Y offsets. Each time is distance over duelSpeed, e.g. duelY -2.5 gives 0.5 s.
    /// </summary>
    public void SetPos(float fieldX, float fieldY, float duelY, float winY, float lostY, float weightY) {
        _fieldV3 = new Vector3(fieldX, fieldY, fieldPos.position.z);
        _duelY = duelY;
        _winY = winY;
        _lostY = lostY;
        _duelTime = Mathf.Abs(duelY / duelSpeed);
        _winTime = Mathf.Abs(winY / duelSpeed);
        _lostTime = Mathf.Abs(lostY / duelSpeed);
        fieldPos.position = _fieldV3;
        weightText.transform.position = new Vector3(
            weightText.transform.position.x,
            weightY,
            weightText.transform.position.z);
    }

    public void SetHost(Body body) {
        host = body;
    }

    /// <summary>
    /// Cards flagged keptForBuff survive; the rest are destroyed, and the manager is left locked
    /// with no fight button.
    /// </summary>
    public void Clear() {
        if (host != null) {
            host.ClearCards();
        }
        chosenCards.ForEach(card => {
            if (!card.keptForBuff) {
                Destroy(card.gameObject);
            }
        });
        chosenCards.Clear();
        locked = true;
        if (fightButton != null) {
            fightButton.SetActive(false);
        }
    }

    /// <summary>
    /// Resets input state for a new round without touching any cards.
    /// </summary>
    public void Init() {
        locked = true;
        if (modeSelector != null) {
            modeSelector.Clear();
        }
        bMode = false;
        if (fightButton != null) {
            fightButton.SetActive(false);
        }
        done = false;
    }

    /// <summary>
    /// Per-turn reset: destroys played cards (except those kept for buffs) and re-reads bMode from
    /// the selector before recolouring.
    /// </summary>
    public void ClearChosenCards() {
        if (host != null) {
            host.ClearTempValues();
        }
        chosenCards.ForEach(card => {
            if (!card.keptForBuff) {
                Destroy(card.gameObject);
            }
        });
        chosenCards.Clear();
        done = false;
        bMode = false;
        if (modeSelector != null) {
            bMode = modeSelector.selected == 1;
        }
        UpdateCardsColor();
    }

    public Vector3 GetPosition(int index) {
        // x equals cardDistance * index - cardDistance * (count - 1) / 2, centring the row: 3
        // cards at spacing 1 sit at -1, 0, 1. z drops by 0.5 per index to layer the cards.
        return deckPos.localPosition + new Vector3(cardDistance * index - (cardDistance * (host.cards.Count - 1) + 1) / 2f + 0.5f, 0, -0.5f * index);
    }

    public Vector3 GetFieldPosition(int index) {
        // Centres the chosen cards around zero: three cards at 1.5 spacing land at -1.5, 0 and
        // 1.5.
        return new Vector3(fieldCardDistance * (index - ((chosenCards.Count - 1) / 2.0f)), 0, 0);
    }

    /// <summary>
    /// Draws whenever the index passes the current hand size, until host.cardsAmount cards are
    /// held. Only cards without a parent (new this deal) are animated in from startPos, and they
    /// are flipped after the move unless the hand is hidden. Afterwards it resets
    /// host.tempMeditation, recolours and sorts.
    /// </summary>
    public IEnumerator FillCards() {
        float dealTime = 0.2f;
        for (int i = 0; i < host.cardsAmount; i++) {
            if (i >= host.cards.Count) {
                host.DrawCard();
            }
            Card card = host.cards[i];
            if (card.transform.parent == null) {
                card.gameObject.SetActive(true);
                AudioManager.Play("se-draw-card");
                card.transform.parent = center;
                card.transform.localPosition = startPos.localPosition + new Vector3(0, 0, -0.5f * i);
                card.transform.localScale = Vector3.one;
                // Click handling is hooked up here, only when a card first enters the hand.
                card.GetComponent<tk2dUIItem>().OnClickUIItem += HandleOnClickCardItem;
                if (card.type == Model.CardType.Card_Green || card.type == Model.CardType.Card_Blue) {
                    card.type = bMode ? Model.CardType.Card_Blue : Model.CardType.Card_Green;
                }
                card.hidden = true;
                card.Refresh();

                var seq = HOTween.To(card.transform, dealTime, "localPosition", GetPosition(i)).WaitForCompletion();
                // Adding a card shrinks cardDistance, so every earlier card is slid to its new
                // slot. Its z is snapped first so the layering is right during the move.
                for (int j = 0; j < host.cards.Count - 1; j++) {
                    var p = GetPosition(j);
                    var p2 = host.cards[j].transform.localPosition;
                    p2.z = p.z;
                    host.cards[j].transform.localPosition = p2;
                    HOTween.To(host.cards[j].transform, dealTime, "localPosition", p);
                }
                yield return new WaitForSeconds(dealTime);
                if (!hidden) {
                    StartCoroutine(card.Flip());
                }
            }
        }
        host.tempMeditation = 0;
        yield return new WaitForSeconds(dealTime * 2);
        UpdateCardsColor();
        yield return StartCoroutine(SortCards());
    }

    void HandleOnClickCardItem(tk2dUIItem cardItem) {
        if (locked) {
            return;
        }
        Card card = cardItem.GetComponent<Card>();
        if (chosenCards.Contains(card)) {
            UnChooseCard(card);
        } else {
            ChooseCard(card);
        }
    }

    /// <summary>
    /// Puts chosen cards back in hand order, using the index assigned by SortCards or MergeCards.
    /// </summary>
    public void SortChosen() {
        chosenCards.Sort((a, b) => { return a.index.CompareTo(b.index); });
    }

    /// <summary>
    /// Renumbers the hand and returns early when order never decreases. The sort breaks ties on the
    /// old index, because List.Sort is not stable. The animation gathers every card at slot 0
    /// (keeping its z), then re-layers the z values and fans the cards out to their new slots.
    /// </summary>
    public IEnumerator SortCards() {
        bool needSort = false;
        for (int i = 0; i < host.cards.Count; i++) {
            host.cards[i].index = i;
            if (i > 0) {
                if (host.cards[i].order.CompareTo(host.cards[i - 1].order) == -1) {
                    needSort = true;
                }
            }
        }
        if (!needSort) {
            yield break;
        }

        host.cards.Sort((a, b) => {
            var res = a.order.CompareTo(b.order);
            if (res == 0) {
                return a.index.CompareTo(b.index);
            } else {
                return res;
            }
        });
        for(int i = 0; i < host.cards.Count; i++) {
            host.cards[i].index = i;
        }

        if (hidden) {
            yield break;
        }

        var duration = 0.5f;
        var seq = new Sequence();
        var p0 = GetPosition(0);
        host.cards.ForEach(card => {
            seq.Insert(0, HOTween.To(card.transform, duration, "localPosition", new Vector3(p0.x, p0.y, card.transform.localPosition.z)));
        });
        seq.Play();
        yield return StartCoroutine(seq.WaitForCompletion());
        host.cards.ForEach(card => {
            card.transform.localPosition = new Vector3(p0.x, p0.y, GetPosition(card.index).z);
        });
        seq = new Sequence();
        host.cards.ForEach(card => {
            seq.Insert(0, HOTween.To(card.transform, duration, "localPosition", GetPosition(card.index)));
        });
        seq.Play();
        yield return StartCoroutine(seq.WaitForCompletion());
    }

    /// <summary>
    /// Renumbers the hand and slides cards into contiguous slots, closing gaps left by removed
    /// cards.
    /// </summary>
    public IEnumerator MergeCards() {
        var duration = 0.25f;
        for (int i = 0; i < host.cards.Count; i++) {
            host.cards[i].index = i;
        }
        var seq = new Sequence();
        host.cards.ForEach(card => {
            var p = GetPosition(card.index);
            var p2 = card.transform.localPosition;
            p2.z = p.z;
            card.transform.localPosition = p2;
            seq.Insert(0, HOTween.To(card.transform, duration, "localPosition",
                GetPosition(card.index)));
        });
        seq.Play();
        yield return StartCoroutine(seq.WaitForCompletion());
    }

    public void ChooseCards() {
        if (auto) {
            AIChooseCards();
        } else {
            locked = false;
        }
    }

    public void AbandonCards() {
    }


    /// <summary>
    /// Chance to play a single red or yellow card is (3 + red/yellow count) / 6: one such card
    /// gives 4/6, three or more make it certain. Otherwise it tries a combo unless Ban is active,
    /// then up to MaxChosenCardNum greens, after which AIChooseBlue may swap the pick.
    /// </summary>
    public void AIChooseCards() {
        var p = (3f + host.cards.FindAll(c => {
            return c.type == Model.CardType.Card_Red || c.type == Model.CardType.Card_Yellow;
        }).Count) / 6f;
        var chooseWeak = UnityEngine.Random.value < p;
        if (chooseWeak) {
            if (UnityEngine.Random.value > 0.5f) {
                done = AIChooseRandomOneCard(Model.CardType.Card_Red);
                if (!done) {
                    done = AIChooseRandomOneCard(Model.CardType.Card_Yellow);
                }
            } else {
                done = AIChooseRandomOneCard(Model.CardType.Card_Yellow);
                if (!done) {
                    done = AIChooseRandomOneCard(Model.CardType.Card_Red);
                }
            }
        }

        if (!done) {
            if (!host.statusManager.CheckStatus(StatusType.Status_Ban)) {
                done = AIChooseCombo();
            }
        }
        if (!done) {
            done = AIChooseCard(Model.CardType.Card_Green, MaxChosenCardNum);

            AIChooseBlue();
        }

        

        onCardsChoose.Invoke(this);
    }

    /// <summary>
    /// Combos are tried in list order, and the first usable one fully matched by distinct green
    /// cards wins. Digits are read from the ones place up, so combo 357 looks for weights 7, 5, 3
    /// in that order, and tempCards2 stops one card from serving twice.
    /// </summary>
    public bool AIChooseCombo() {
        var cards = host.cards.FindAll(c => { return c.type == Model.CardType.Card_Green; });
        List<Card> tempCards = new List<Card>();
        List<Card> tempCards2 = new List<Card>();
        foreach (var c in host.info.combos) {
            if (!c.canUse(host, targetMgr.host)) {
                continue;
            }
            tempCards.Clear();
            tempCards2.Clear();
            tempCards2.AddRange(cards);
            for (int i = 0; i < 3; i++) {
                int comboChar = (int)(c.combo / Mathf.Pow(10, i)) % 10;
                var card = tempCards2.Find(t => { return t.weight == comboChar; });
                if (card == null) {
                    break;
                }
                tempCards.Add(card);
                tempCards2.Remove(card);
            }
            if (tempCards.Count == 3) {
                chosenCards.AddRange(tempCards);
                return true;
            }
        }
        return false;
    }

    public bool AIChooseRandomOneCard(Model.CardType cardtype) {
        // Picks uniformly among cards of that type that can be used against the target; false when
        // none qualify.
        var cards = host.cards.FindAll(c => { return c.type == cardtype && c.canUse(host, targetMgr.host); });
        if (cards.Count == 0) {
            return false;
        }
        chosenCards.Add(cards[UnityEngine.Random.Range(0, cards.Count)]);
        return true;
    }

    /// <summary>
    /// Takes up to num cards of the type from the end of the hand; true if the hand had any card of
    /// that type, even fewer than num.
    /// </summary>
    public bool AIChooseCard(Model.CardType cardtype, int num = 1) {
        var cards = host.cards.FindAll(c => { return c.type == cardtype; });
        if (cards.Count > 0) {
            for (int i = 0; i < num; i++) {
                if (i < cards.Count) {
                    chosenCards.Add(cards[cards.Count - i - 1]);
                }
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// When the chosen weight totals under 12, a coin flip replaces the choice with the first three
    /// hand cards, recoloured blue; this reads host.cards[0..2], so the hand needs three cards.
    /// </summary>
    public void AIChooseBlue() {
        int w = 0;
        chosenCards.ForEach(c => { w += c.weight; });
        if (w < 12 && UnityEngine.Random.value > 0.5f) {
            chosenCards.Clear();
            for (int i = 0; i < 3; i++) {
                host.cards[i].type = Model.CardType.Card_Blue;
                chosenCards.Add(host.cards[i]);
            }
        }
    }

    IEnumerator DuelNameShow() {
        if (isCombo) {
            cardNameText.text = comboinfo.name;
        } else {
            // Without a combo the display shows the first chosen card's name.
            cardNameText.text = card.nameText.text;
        }
        cardNameText.gameObject.SetActive(true);
        yield return new WaitForSeconds(1);
        cardNameText.gameObject.SetActive(false);
    }

    /// <summary>
    /// A combo plays its own animation if it has one, else the card's combo animation. A plain card
    /// is passed on only when it has an animation; DoCardEffect goes to host.PlayAnimationEffect as
    /// the callback.
    /// </summary>
    public IEnumerator CardApply() {
        if (isCombo) {
            if (!string.IsNullOrEmpty(comboinfo.anim)) {
                yield return StartCoroutine(host.PlayAnimationEffect(comboinfo.anim, targetMgr.host, DoCardEffect));
            } else {
                yield return StartCoroutine(host.PlayAnimationEffect(card.comboAnim, targetMgr.host, DoCardEffect));
            }
        } else if (!string.IsNullOrEmpty(card.anim)) {
            yield return StartCoroutine(host.PlayAnimationEffect(card.anim, targetMgr.host, DoCardEffect));
        }
        yield break;
    }

    /// <summary>
    /// Stores the card on the Board singleton before resolving. Green resolves the combo effect or
    /// an extra-value attack; blue runs host.modeEffect with the card count and keeps the default
    /// hit result.
    /// </summary>
    HitResult DoCardEffect() {
        Singleton<Board>.Instance.applyingCard = card;
        HitResult hitResult = HitResult.hit;
        switch (type) {
            case Model.CardType.Card_Green:
                if (isCombo) {
                    hitResult = comboinfo.effect(host, targetMgr.host);
                } else {
                    hitResult = host.AttackByExtraValue(targetMgr.host);
                }
                break;
            case Model.CardType.Card_Blue:
                host.modeEffect(host, chosenCards.Count);
                break;
            default:
                hitResult = card.effect(host, targetMgr.host);
                break;
        }
        return hitResult;
    }


    /// <summary>
    /// Any first card is allowed; after that only more cards of the same type, that type must be
    /// green or blue, and there can be at most three.
    /// </summary>
    public bool CanChooseCard(Card card) {
        if (chosenCards.Count == 0) {
            return true;
        }
        else if (chosenCards[0].type != card.type) {
            return false;
        } else if (chosenCards[0].type != Model.CardType.Card_Green && chosenCards[0].type != Model.CardType.Card_Blue) {
            return false;
        } else if (chosenCards.Count >= 3) {
            return false;
        }

        return true;
    }

    public void ChooseCard(Card card) {
        if (!card.canBeChoose) {
            return;
        }
        AudioManager.Play("se-btn-click");
        chosenCards.Add(card);
        Vector3 v3 = card.transform.localPosition;
        // Chosen cards are lifted to y 0.45; UnChooseCard lowers them back to 0.
        v3.y = 0.45f;
        HOTween.To(card.transform, 0.1f, "localPosition", v3);

        UpdateCardsColor();
    }

    public void UnChooseCard(Card card) {
        AudioManager.Play("se-btn-click");
        chosenCards.Remove(card);
        Vector3 v3 = card.transform.localPosition;
        v3.y = 0;
        HOTween.To(card.transform, 0.1f, "localPosition", v3);
        UpdateCardsColor();
    }

    /// <summary>
    /// Recolours green and blue cards to the current mode before working out selectability, because
    /// CanChooseCard compares types. The fight button shows only while something is chosen and not
    /// yet confirmed.
    /// </summary>
    public void UpdateCardsColor() {
        host.cards.ForEach(card => {
            if (card.type == Model.CardType.Card_Green || card.type == Model.CardType.Card_Blue) {
                card.type = bMode ? Model.CardType.Card_Blue : Model.CardType.Card_Green;
            }
        });

        host.cards.ForEach(card => {
            if (!done) {
                if (chosenCards.Contains(card)) {
                    card.canBeChoose = true;
                    card.selected = true;
                } else {
                    card.canBeChoose = CanChooseCard(card);
                    card.selected = false;
                }
            } else {
                card.canBeChoose = true;
                card.selected = false;
            }
            card.Refresh();
        });
        if (fightButton != null) {
            fightButton.SetActive(chosenCards.Count > 0 && !done);
        }
    }

    public void ShowChosen() {
        chosenCards.ForEach(card => {
            card.hidden = false;
            card.Refresh();
        });
    }

    /// <summary>
    /// Cards leave the hand list but stay in chosenCards for the duel that follows.
    /// </summary>
    public void RemoveChosenFromHost() {
        chosenCards.ForEach(card => {
            card.selected = false;
            card.Refresh();
            host.cards.Remove(card);
        });
        UpdateCardsColor();
    }

    /// <summary>
    /// An empty choice is ignored, so the callback only fires with at least one card.
    /// </summary>
    public void ChooseDone() {
        if (chosenCards.Count == 0) {
            return;
        }
        done = true;
        onCardsChoose.Invoke(this);
    }


    /// <summary>
    /// Resets the field anchor, reparents the chosen cards to it and moves them into field slots at
    /// unit scale, all at the same time.
    /// </summary>
    public IEnumerator FieldCards() {
        fieldPos.position = _fieldV3;
        var seq = new Sequence();

        for (int i = 0; i < chosenCards.Count; i++) {
            Card card = chosenCards[i];
            card.transform.parent = fieldPos;
            var p = GetFieldPosition(i);
            seq.Insert(0, HOTween.To(card.transform, 0.1f, "localPosition", p));
            seq.Insert(0, HOTween.To(card.transform, 0.1f, "localScale", Vector3.one));
        }
        seq.Play();
        yield return StartCoroutine(seq.WaitForCompletion());
    }


    /// <summary>
    /// Yellow cards only get a special-phase action and blue cards only a weight-phase action.
    /// Other types get the weight reveal and duel, plus an attack only when they won.
    /// </summary>
    public void AssignAction(bool isWin, bool fullLose = false) {
        if (type == Model.CardType.Card_Yellow) {
            specialPhaseAction += YellowWin;
            return;
        }
        if (type == Model.CardType.Card_Blue) {
            weightPhaseAction += BlueWin;
            this.duelwin = false;
            this.fullLose = true;
            return;
        }
        duelwin = isWin;
        this.fullLose = fullLose;
        weightPhaseAction += CalcWeightAction;
        duelPhaseAction += DuelAction;
        if (duelwin) {
            attackPhaseAction += AttackAction;
        }

    }

    /// <summary>
    /// The name display runs alongside; cleanAction is set before the effect is applied.
    /// </summary>
    IEnumerator AttackAction() {
        StartCoroutine(DuelNameShow());
        yield return AnimHelper.PlayIEnumerators(Effecting());
        cleanAction = BeDefeatedCards;
        yield return StartCoroutine(CardApply());
    }

    IEnumerator BlueWin() {
        yield return StartCoroutine(CalcWeightAction());

        yield return StartCoroutine(AttackAction());
    }
    IEnumerator YellowWin() {
        // Hidden yellow cards are flipped face up before presenting.
        if (card.hidden) {
            yield return StartCoroutine(card.Flip());
        }
        StartCoroutine(DuelNameShow());
        yield return AnimHelper.PlayIEnumerators(card.Present(), DuelNameShow());
        cleanAction = card.BeDefeated;
        yield return StartCoroutine(CardApply());
    }

    IEnumerator Effecting() {
        return AnimHelper.DoPlayIEnumerators(chosenCards.ConvertAll(c => {
            return c.Present(); 
        }).ToArray());
    }

    /// <summary>
    /// A visible green hand shows its total before the flips; a hidden one adds each weight as its
    /// card turns over. If Ban is active by now, the combo is dropped, so DoCardEffect falls back
    /// to the plain attack.
    /// </summary>
    IEnumerator CalcWeightAction() {
        weightText.color = Color.white;
        weightText.transform.localScale = Vector3.one;
        int tmpWeight = 0;
        if (!hidden && type == Model.CardType.Card_Green) {
            chosenCards.ForEach(c => { tmpWeight += c.weight; });
            weightText.text = tmpWeight.ToString();
            weightText.gameObject.SetActive(true);
        }
        yield return new WaitForSeconds(0.5f);
        foreach (var c in chosenCards) {
            yield return StartCoroutine(c.Flip());
            if (hidden) {
                tmpWeight += c.weight;
                weightText.text = tmpWeight.ToString();
                weightText.gameObject.SetActive(type == Model.CardType.Card_Green);
            }
        }
        if (isCombo) {
            if (!host.statusManager.CheckStatus(StatusType.Status_Ban)) {
                yield return StartCoroutine(ShowCombo());
            } else {
                comboinfo = null;
            }
            
        } else if (hidden && type == Model.CardType.Card_Green) {
            yield return new WaitForSeconds(0.3f);
        }
    }

    IEnumerator ShowCombo() {
        var loopTime = 0.5f;
        weightText.text = "Combo";
        weightText.color = Color.yellow;
        weightText.gameObject.SetActive(true);
        // The text pops to 1.2 scale with an elastic ease; winners pause a little longer
        // afterwards.
        HOTween.To(weightText.transform, loopTime, new TweenParms().Prop("localScale", new Vector3(1.2f, 1.2f, 1)).Ease(EaseType.EaseOutElastic));
        yield return new WaitForSeconds(0.5f);
        if (duelwin) {
            yield return new WaitForSeconds(0.3f);
        }
    }

    /// <summary>
    /// Tweens are relative to fieldPos. A win travels duelY + winY over the summed time. A full
    /// loss waits the duel time and then travels duelY + lostY. A normal loss moves duelY and then
    /// lostY. Defeat effects start once the duel time has passed.
    /// </summary>
    IEnumerator DuelAction() {
        weightText.gameObject.SetActive(false);
        if (duelwin) {
            var fullTime = _duelTime + _winTime;
            HOTween.To(fieldPos, fullTime, "position", Vector3.up * (_duelY + _winY), true);
            yield return new WaitForSeconds(fullTime);
        } else {
            var seq = new Sequence();
            if (fullLose) {
                seq.AppendInterval(_duelTime);
                seq.Append(HOTween.To(fieldPos, _lostTime, "position", Vector3.up * (_lostY + _duelY), true));
            } else {
                seq.Append(HOTween.To(fieldPos, _duelTime, "position", Vector3.up * _duelY, true));
                seq.Append(HOTween.To(fieldPos, _lostTime, "position", Vector3.up * _lostY, true));
            }
            seq.Play();
            yield return new WaitForSeconds(_duelTime);
            StartCoroutine(BeDefeatedCards());
            yield return new WaitForSeconds(_lostTime);
        }
    }

    public IEnumerator BeDefeatedCards() {
        return AnimHelper.DoPlayIEnumerators(chosenCards.ConvertAll(c => {
            return c.BeDefeated();
        }).ToArray());
    }

    public IEnumerator RetireCards() {
        foreach (var c in chosenCards) {
            c.gameObject.SetActive(false);
        }
        yield break;
    }


    /// <summary>
    /// Raises each chosen card to y 0.3 at the same time.
    /// </summary>
    public IEnumerator AdvanceCards() {
        var seq = new Sequence();
        foreach (var c in chosenCards) {
            var p = c.transform.localPosition;
            p.y = 0.3f;
            seq.Insert(0, HOTween.To(c.transform, 0.1f, "localPosition", p));
        }
        seq.Play();
        yield return StartCoroutine(seq.WaitForCompletion());
    }


    public Vector3 GetItemPos() {
        // Offset of the winning field group from its start, matching the relative move in
        // DuelAction.
        return new Vector3(0, _duelY + _winY, 0);
    }

    public void ResetFieldPos() {
        fieldPos.position = _fieldV3;
    }
}
