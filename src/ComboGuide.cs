/*
 * Runs a combo hint in battle when every card in the hero's hand is green and one of the hero's
 * usable combo groups can be filled from that hand. ShouldApply picks the three cards and aims the
 * three auto colliders at them. The "Intro1" page is then shown at the choose-card point. Listen
 * unlocks the guide at once, without waiting for an event, and Detach clears the collider targets.
 */
using UnityEngine;
using System.Collections.Generic;

public class ComboGuide : Guide {
    public AutoGuideCollider autoCard1;
    public AutoGuideCollider autoCard2;
    public AutoGuideCollider autoCard3;

    public override void Listen() {
        base.Listen();
        Unlock();
    }

    public override void Attach() {
        AddNode(GuideDefines.pChooseCard, "Intro1");
        base.Attach();
    }

    public override void Detach() {
        base.Detach();
        autoCard1.target = null;
        autoCard2.target = null;
        autoCard3.target = null;
    }

    #region Implementation

    /// <summary>
    /// Orders the chosen cards by ascending weight, so autoCard1 gets the lowest weight and
    /// autoCard3 the highest.
    /// </summary>
    static System.Comparison<Card> Comp = (a, b) => a.weight.CompareTo(b.weight);
    
    /// <summary>
    /// GuidePoint.Apply calls this when no guide is running; returning false lets the point try the
    /// next guide in its list.
    /// </summary>
    public override bool ShouldApply() {
        var combo = GetCombo();
        if (combo == null) {
            return false;
        }

        autoCard1.target = combo[0].gameObject;
        autoCard2.target = combo[1].gameObject;
        autoCard3.target = combo[2].gameObject;
        return true;
    }
    /// <summary>
    /// Returns null when any card in the hand is not green, or when no usable group can be fully
    /// matched.
    /// </summary>
    List<Card> GetCombo() {
        foreach (var card in Game.Instance.hero.cards) {
            if (card.type != Model.CardType.Card_Green) {
                return null;
            }
        }

        var cards = Game.Instance.hero.cards;
        var hero_combo = new List<Card>();
        var cards_copy = new List<Card>();
        var combo = new List<Card>();
        foreach (var group in Game.Instance.hero.info.combos) {
            if (!group.canUse(Game.Instance.hero, Board.Instance.cm2.host)) {
                continue;
            }
            hero_combo.Clear();
            cards_copy.Clear();
            cards_copy.AddRange(cards);
            for (int i = 0; i < 3; ++i) {
                // Reads the i-th decimal digit of group.combo, counting from the right: for combo
                // 321, i=0 gives 1, i=1 gives (int)32.1 % 10 = 2, and i=2 gives 3.
                int w = (int)(group.combo / Mathf.Pow(10, i)) % 10;
                var card = cards_copy.Find(c => c.weight == w);
                if (card == null) {
                    break;
                }
                hero_combo.Add(card);
                // The matched card is removed from the copy, so a combo such as 112 needs two
                // distinct cards of weight 1.
                cards_copy.Remove(card);
            }
            // The first group that matches all three digits wins, and later groups are not tried.
            if (hero_combo.Count == 3) {
                combo.AddRange(hero_combo);
                break;
            }
        }
        if (combo.Count != 3) {
            return null;
        }

        combo.Sort(Comp);

        return combo;
    }
    #endregion
}
