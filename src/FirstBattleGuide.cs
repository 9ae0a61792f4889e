/*
 * Scripts the first battle. It hides the settings button, tops up both hands on the first new
 * turn, aims the big-card colliders at the hero's newest three cards and shows Intro1. It then
 * holds the board while Intro2 is open. On the next new turn it draws an active deck card for cm1
 * and aims autoRedCard at it, then shows Intro3 and Intro4. Nodes fire in the order added, and
 * each is registered only after the previous one ends.
 */
using UnityEngine;
using System;

public class FirstBattleGuide : Guide {
    public AutoGuideCollider autoRedCard;
    public AutoGuideCollider[] bigCards;
    public AutoGuideCollider[] smallCards;

    public override void Attach() {
        AddNode(GuideDefines.pInitGame, () => {
            Singleton<Game>.Instance.transform.Find("Anchor_Up/SettingButton").gameObject.SetActive(false);
            // A node without a page has nothing to click through, so it must call NextGuideNode
            // itself to register the next node.
            NextGuideNode();
        });
        AddNode(GuideDefines.pNewTurn, () => {
            var cm1 = Board.Instance.cm1;
            var cm2 = Board.Instance.cm2;
            // Draws until each host's hand holds cardsAmount cards.
            while (cm1.host.cards.Count < cm1.host.cardsAmount) {
                cm1.host.DrawStandardCard();
            }
            while (cm2.host.cards.Count < cm2.host.cardsAmount) {
                cm2.host.DrawStandardCard();
            }
            NextGuideNode();
        });
        AddNode(GuideDefines.pChooseCard, "Intro1", () => {
            int count = Game.Instance.hero.cards.Count;
            // Takes the last three cards, newest first: with 5 cards it uses indexes 4, 3 and 2.
            bigCards[0].SetTarget(Game.Instance.hero.cards[count - 1].gameObject);
            bigCards[1].SetTarget(Game.Instance.hero.cards[count - 2].gameObject);
            bigCards[2].SetTarget(Game.Instance.hero.cards[count - 3].gameObject);
        });
        AddNode(GuideDefines.pBeforeFight, "Intro2", () => {
            // onBegin runs when the page is enabled and onEnd when it is disabled, so waiting
            // stays true only while Intro2 is open.
            Board.Instance.waiting = true;
        }, () => {
            Board.Instance.waiting = false;
        });
        AddNode(GuideDefines.pNewTurn, () => {
            var cm1 = Board.Instance.cm1;
            // The card drawn from the first active deck entry goes straight into cm1's hand and
            // becomes autoRedCard's target.
            var c = cm1.host.deck.Find(c1 => c1.active);
            var card = c.DrawCard();
            cm1.host.cards.Add(card);
            autoRedCard.target = card.gameObject;
            NextGuideNode();
        });
        AddNode(GuideDefines.pChooseCard, "Intro3");
        AddNode(GuideDefines.pChooseCard, "Intro4");
        base.Attach();
    }

    public override void Detach() {
        base.Detach();
        // Shows the settings button that the first node hid.
        Singleton<Game>.Instance.transform.Find("Anchor_Up/SettingButton").gameObject.SetActive(true);
        autoRedCard.target = null;
    }
}
