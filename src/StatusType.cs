/*
 * Status kinds take implicit values from zero, so Status_Dot is the default.
 */
using Model;

public enum StatusType
{
    Status_Dot,
    Status_Meteor,
    Status_Ban,
    Status_IceBolt,
    Status_DefUp,
    Status_DefDown,
    Status_AtkUp,
    Status_AtkDown,
    Status_FightBack,
    Status_Defend,
    Status_DodgeUp,
    Status_Haste,
    Status_Fate,
    /// <summary>
    /// Status_Seal is 13, the last of fourteen members.
    /// </summary>
    Status_Seal,
}
