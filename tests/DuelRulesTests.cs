using System;
using System.Collections.Generic;
using Model;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules the card duel rests on, played in this process on stage 1 with the hands rigged at
/// the player's turn: the hero's choice is confirmed as the fight button does, the enemy's AI choice
/// is replaced. Crits and dodges are zero at level 1, so every number is known.
/// </summary>
[Collection("engine")]
public class DuelRulesTests
{
    Board board;
    Body hero, enemy;

    void StartBattle()
    {
        World.Start();
        // No tutorial runs: drop the points the fresh save's guides wait on, and mark the battle's guides done.
        foreach (var field in typeof(GuideDefines).GetFields())
        {
            var point = field.GetValue(null) as GuidePoint;
            if (point != null) { point.guideActions.Clear(); point.guides.Clear(); }
        }
        foreach (var guide in new[] { "NewGameGuide", "FirstBattleGuide", "ComboGuide", "UseItemGuide" }) UserData.Instance.guides[guide] = 2;
        Singleton<GuideManager>.Instance.guiding = null;
        ((PrepareMenu)Menus.Instance.menus["PrepareMenu"]).StartBattle(SceneInfo.CreateInfo(1001), new ItemInfo[0]);
        var game = Singleton<Game>.Instance;
        board = game.board;
        hero = game.hero;
        Until(() => Choosing);
        enemy = game.target.body;
    }

    bool Choosing { get { return board.playing && board.cm1.modeSelector.gameObject.activeSelf; } }

    static void Until(Func<bool> done, float seconds = 60)
    {
        for (int i = 0; i < seconds * 30 && !done(); i++) Engine.Frame(1f / 30);
        Assert.True(done());
    }

    /// <summary>
    /// Both sides play these cards (the first cards of each hand, recoloured and reweighed), the
    /// hero confirms, and the turn runs up to the next choice or the board's end.
    /// </summary>
    List<string> Fight(Pick[] mine, Pick[] theirs)
    {
        Rig(board.cm1, mine);
        Rig(board.cm2, theirs);
        board.cm1.ChooseDone();
        Until(() => !board.cm1.modeSelector.gameObject.activeSelf);
        // What the hero's weight label showed along the way.
        var shown = new List<string>();
        Until(() => { shown.Add(board.cm1.weightText.gameObject.activeSelf ? board.cm1.weightText.text : null); return Choosing || !board.playing; });
        return shown;
    }

    class Pick { public CardType type; public int weight; public Func<Body, Body, HitResult> effect; }

    static void Rig(CardsManager cm, Pick[] cards)
    {
        cm.chosenCards.Clear();
        // The mode selector's state: blue cards stay blue while the hand is recoloured.
        cm.bMode = cards[0].type == CardType.Card_Blue;
        for (int i = 0; i < cards.Length; i++)
        {
            var card = cm.host.cards[i];
            card.type = cards[i].type;
            card.weight = cards[i].weight;
            card.index = i;
            if (cards[i].effect != null)
            {
                card.effect = cards[i].effect;
                card.anim1 = "skill01";
            }
            cm.chosenCards.Add(card);
        }
    }

    static Pick[] Play(CardType type, params int[] weights) { return Array.ConvertAll(weights, w => new Pick { type = type, weight = w }); }

    static Pick[] Green(params int[] weights) { return Play(CardType.Card_Green, weights); }

    static Pick[] Special(CardType type, EffectType effect, float value) { return new[] { new Pick { type = type, weight = 9, effect = EffectManager.CreateEffect(effect, value) } }; }

    // A blow as Body.Damage deals it: attack (plus extra) less defence, cut by the defend rate, at least 1.
    int Hit(Body from, Body to, float extra = 0, float defend = 0) { return Utils.RoundToInt(Mathf.Max(1, (from.atk.IntValue + extra - to.def.IntValue) * (1 - defend))); }

    [Fact]
    public void TheHeavierGreenHandWinsTheDuelAndATieHurtsNoOne()
    {
        StartBattle();
        int heroHp = hero.hp, enemyHp = enemy.hp;
        Fight(Green(5), Green(2, 2));
        Assert.Equal(enemyHp - Hit(hero, enemy), enemy.hp);
        Assert.Equal(heroHp, hero.hp);

        enemyHp = enemy.hp;
        Fight(Green(3), Green(1, 2));
        Assert.Equal(enemyHp, enemy.hp);
        Assert.Equal(heroHp, hero.hp);

        Fight(Green(1, 1), Green(6));
        Assert.Equal(enemyHp, enemy.hp);
        Assert.Equal(heroHp - Hit(enemy, hero), hero.hp);
    }

    [Fact]
    public void ThreeGreenCardsInTheHandOrderOfAComboPlayIt()
    {
        StartBattle();
        int heroHp = hero.hp, enemyHp = enemy.hp;
        // Whirlwind (3, 6, 7) weighs 33 against 27, and hits with its value 10 on top.
        Assert.Contains("Combo", Fight(Green(3, 6, 7), Green(9, 9, 9)));
        Assert.Equal(enemyHp - Hit(hero, enemy, 10), enemy.hp);
        Assert.Equal(heroHp, hero.hp);

        // The same weights in another order are only their sum, 16.
        enemyHp = enemy.hp;
        var shown = Fight(Green(7, 6, 3), Green(9, 9, 9));
        Assert.DoesNotContain("Combo", shown);
        Assert.Contains("16", shown);
        Assert.Equal(enemyHp, enemy.hp);
        Assert.Equal(heroHp - Hit(enemy, hero), hero.hp);
    }

    [Fact]
    public void BlueDefendsAndYellowActsWhileTheOtherSideWinsUnopposed()
    {
        StartBattle();
        int heroHp = hero.hp, enemyHp = enemy.hp;
        // Two blue cards defend 2 * 0.15 + 0.05 of the blow; the enemy's 1 wins against blue's 9s.
        Fight(Play(CardType.Card_Blue, 9, 9), Green(1));
        Assert.Equal(heroHp - Hit(enemy, hero, 0, 0.35f), hero.hp);
        Assert.Equal(enemyHp, enemy.hp);

        // The enemy's yellow card raises its attack for good, and the hero's 1 wins against it.
        heroHp = hero.hp;
        var atk = enemy.atk.IntValue;
        Fight(Green(1), Special(CardType.Card_Yellow, EffectType.EnhanceAtk, 2));
        Assert.Equal(atk + 2, enemy.atk.IntValue);
        Assert.True(enemy.statusManager.CheckStatus(StatusType.Status_AtkUp));
        Assert.Single(enemy.statusManager.buffCards1);
        Assert.Equal(enemyHp - Hit(hero, enemy), enemy.hp);
        Assert.Equal(heroHp, hero.hp);
    }

    [Fact]
    public void APoisonTicksAtEachNewTurnAndWearsOffAfterThree()
    {
        StartBattle();
        int enemyHp = enemy.hp;
        Fight(Special(CardType.Card_Red, EffectType.Poison, 0), Green(1));
        // The first tick came with this new turn: Dot(5, level 1, power 0) is 5.
        Assert.Equal(enemyHp - Hit(hero, enemy) - 5, enemy.hp);
        Assert.Single(enemy.statusManager.buffCards2);
        for (int tick = 2; tick <= 3; tick++)
        {
            Fight(Green(4), Green(4));
            Assert.Equal(enemyHp - Hit(hero, enemy) - 5 * tick, enemy.hp);
        }
        Assert.False(enemy.statusManager.CheckStatus(StatusType.Status_Dot));
        Assert.Empty(enemy.statusManager.buffCards2);
        var hp = enemy.hp;
        Fight(Green(4), Green(4));
        Assert.Equal(hp, enemy.hp);
    }

    [Fact]
    public void ADeathEndsTheBoardThenTheStageGoesOnOrIsLost()
    {
        StartBattle();
        var game = Singleton<Game>.Instance;
        var coins = enemy.info.coins;
        enemy.hp = 1;
        Fight(Green(9), Green(1));
        Assert.True(enemy.dead);
        Until(() => Choosing);
        Assert.Equal(1, game.currentRound);
        Assert.Equal(coins, game.coins);

        hero.hp = 1;
        Fight(Green(1), Green(9));
        Assert.True(hero.dead);
        Assert.False(board.playing);
        Until(() => game.loseDialog.gameObject.activeSelf);
        Assert.False(game.winDialog.gameObject.activeSelf);
    }
}
