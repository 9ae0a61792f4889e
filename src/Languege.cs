/*
 * Holds the active localization: RefreshLanguege reads the device language through
 * UserData.LANGUEGE and, when it has changed or nothing is built yet, rebuilds the STRINGS key
 * table from the language rows and rewrites the display fields of the card, combo, item and rune
 * records in GameData.data. GetString and GetImageString then read that shared static state, so
 * RefreshLanguege must run first.
 */
using UnityEngine;
using System.Collections.Generic;
using Model;

public static class Languege
{
    public static Dictionary<string, string> STRINGS;
    public static SystemLanguage sl;
    public static string imageSuffix;
    public static int autoFixStringNum;

    /// <summary>
    /// Only SystemLanguage.Chinese takes the Chinese branch; every other value, including
    /// ChineseSimplified and ChineseTraditional, gets English texts, an empty image suffix and
    /// autoFixStringNum 30.
    /// </summary>
    public static void RefreshLanguege()
    {
        Debug.Log("Languege Initial");
        if (STRINGS != null && UserData.LANGUEGE == sl)
        {
            return;
        }
        sl = UserData.LANGUEGE;
        // A new dictionary is built on each rebuild; rows that share a stringName overwrite each
        // other, so the last one enumerated wins.
        STRINGS = new Dictionary<string, string>();
        switch (sl)
        {
            case SystemLanguage.Chinese:
                autoFixStringNum = 18;
                imageSuffix = "-cn";
                foreach (var auto in GameData.data.languegeCsvs.Values)
                {
                    STRINGS[auto.stringName] = auto.cn;
                }
                // Records are changed in place, so any code that holds these GameData objects sees
                // the new language without reloading them.
                foreach (var card in GameData.data.cardCsvs.Values)
                {
                    card.name = card.nameCN;
                    card.card = card.cardCN;
                    card.description = card.descriptionCN;
                }
                foreach (var combo in GameData.data.comboCsvs.Values)
                {
                    combo.name = combo.nameCN;
                }
                foreach (var item in GameData.data.itemCsvs.Values)
                {
                    item.name = item.nameCN;
                    item.description = item.descriptionCN;
                }
                foreach (var rune in GameData.data.runeCsvs.Values)
                {
                    rune.name = rune.nameCN;
                    rune.desc1 = rune.desc1CN;
                    rune.desc2 = rune.desc2CN;
                    rune.desc3 = rune.desc3CN;
                }
                break;
            default:
                autoFixStringNum = 30;
                imageSuffix = string.Empty;
                foreach (var auto in GameData.data.languegeCsvs.Values)
                {
                    STRINGS[auto.stringName] = auto.en;
                }
                foreach (var card in GameData.data.cardCsvs.Values)
                {
                    card.name = card.nameEN;
                    card.card = card.cardEN;
                    card.description = card.descriptionEN;
                }
                foreach (var combo in GameData.data.comboCsvs.Values)
                {
                    combo.name = combo.nameEN;
                }
                foreach (var item in GameData.data.itemCsvs.Values)
                {
                    item.name = item.nameEN;
                    item.description = item.descriptionEN;
                }
                foreach (var rune in GameData.data.runeCsvs.Values)
                {
                    rune.name = rune.nameEN;
                    rune.desc1 = rune.desc1EN;
                    rune.desc2 = rune.desc2EN;
                    rune.desc3 = rune.desc3EN;
                }
                break;
        }

    }
    public static string GetString(string keyword)
    {
        string test;
        // STRINGS is null until RefreshLanguege runs. Example: a stored value with a literal
        // backslash followed by n becomes two lines; a missing key returns the keyword itself, so
        // untranslated keys show as raw text.
        if (STRINGS.TryGetValue(keyword, out test))
        {
            return test.Replace("\\n", "\n");
        }
        return keyword;
    }
    /// <summary>
    /// Example: keyword icon gives icon-cn under Chinese and icon otherwise, including before any
    /// refresh, when the suffix is still null.
    /// </summary>
    public static string GetImageString(string keyword)
    {
        return keyword + imageSuffix;
    }
}
