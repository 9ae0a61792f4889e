/*
 * Effect kinds take implicit values from zero in declaration order.
 */
namespace Model
{
    public enum EffectType
    {
        /// <summary>
        /// Nothing is zero and therefore the default; inserting a member shifts every later value,
        /// for example Damage is 1.
        /// </summary>
        Nothing,
        Damage, Heal, Defend, Dodge, Meditation, Counter,
        Sunder, Bleed, Bloody, Poison, GhostStep, DispelShot,
        AimShot, IceBolt, Ban, IceLance, Meteor, AddAtk, AddDef,
        AddHp, Dispel, HealRate, Persp, ExpBonus, EnhanceAtk,
        EnhanceDef, Victor1, Victor2, Victor3, Glory1, Glory2,
        Glory3, Drain, Dot2, Dot3, Seal, EnhanceDodge, Breaker,
        Haste, Fate, Reform, Explode, Combo
    }
}
