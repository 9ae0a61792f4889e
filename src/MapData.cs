using UnityEngine;
using System.Collections.Generic;

using Secret = Model;

/// <summary>
/// Guide that runs three nodes in order. The first adds one item 101 and points autoPotion at it.
/// The second waits on pUseItem. The third shows a reward tip, grants two more of item 101 and
/// advances the guide.
/// </summary>
public class UseItemGuide : Guide {
	/// <summary>
	/// Gets its target in the first node's callback and loses it in Detach.
	/// </summary>
	public AutoGuideCollider autoPotion;

    public UseItemGuide()
    {
    }

    public override void Listen()
    {
        base.Listen();
        // Calls Unlock straight after the base setup with no check of its own; the applicability
        // test lives in ShouldApply.
        Unlock();
    }

    public override void Attach()
    {
        // Nodes are added in the order they will run, all before base.Attach. This callback adds
        // the item to the items manager and aims autoPotion at the parent GameObject of the new
        // item's transform.
        AddNode(GuideDefines.pNewTurn2, "Intro1", delegate
        {
            GameItem glitem = Singleton<ItemsManager>.Instance.AddItem(ItemInfo.CreateItem(101, 1, 1));
            autoPotion.SetTarget(glitem.transform.parent.gameObject);
        }, null);
        AddNode(GuideDefines.pUseItem, "Intro2", null, null);
        // The tip's count argument 2 matches the quantity 2 passed to CreateItem on the BonusItem
        // line, so change both together. NextGuideNode comes last, after the reward has been
        // granted.
        AddNode(GuideDefines.pUseItemDone, delegate
                {
                    SingletonAuto<Tips>.Instance.Show(string.Format(Languege.GetString("Get reward {0} x{1:0}"),
                                                                    ItemInfo.CreateItem(101,
                                                                                        1,
                                                                                        1).name,
                                                                    2));
                    Singleton<Game>.Instance.BonusItem(ItemInfo.CreateItem(101, 2, 1));
                    NextGuideNode();
                });
            base.Attach();
        }

    public override void Detach()
    {
        base.Detach();
        // Runs after base.Detach and clears the collider's target so it stops pointing at the
        // item's slot.
        autoPotion.target = null;
    }

    public override bool ShouldApply()
    {
        // Applies only when hero hp is at most 40% of hpMax and an empty item slot exists (index
        // >= 0). For example, with hpMax 100, hp 40 applies and hp 41 does not.
        if (Singleton < Game > .Instance.hero.hp > Singleton < Game > .Instance.hero.hpMax*0.4f ||
            Singleton < ItemsManager > .Instance.GetEmptyItemSlotIndex() < 0)
            return false;

        return true;
    }

}
/// <summary>
/// Runtime view of one card owned by a host hero. desc is loaded lazily from cardCsvs. data holds
/// the saved upgrade counters (rateLevel, priority, extraQuantity, power) and is null for cards
/// built without saved data; in that case drawRate, weight, maxQuantity and power fall back to desc
/// or level based values.
/// </summary>
[System.Serializable]
public class CardInfo {
	
	public int id;
	public int level;
	
	/// <summary>
	/// data and hostinfo are not serialized, so after deserialization they are null until set
	/// again. name, locked and description read hostinfo, so it must be set before they are used.
	/// </summary>
	[System.NonSerialized]
	public CardData data;
	[System.NonSerialized]
	public HeroInfo hostinfo;
	
	/// <summary>
	/// Added into weight. HeroInfo.cardinfos sets it to redCardBonusWeight on red cards.
	/// </summary>
	public int bonusWeight = 0;
	/// <summary>
	/// Number of copies of this card currently in hand. DrawCard raises it and each drawn card's
	/// onRemove lowers it; active compares it with maxQuantity.
	/// </summary>
	public int handQuantity = 0;
	
	private int specialType = 0;
	
	[System.NonSerialized]
	private Secret.CardDesc _desc;
    public string cardName{
        get{
            return desc.card;
        }
    }
	public string name{
		get{			
			// Three outcomes. If unlockLvl is above the host level, the "(Locked)" string is
			// formatted with unlockLvl as {0}. Otherwise level 0 gives "(Learnable)", and any
			// other level gives "Lv n".
			return desc.name + (desc.unlockLvl > hostinfo.level? 
                string.Format(Languege.GetString("(Locked)"), desc.unlockLvl): 
                    level == 0 ? Languege.GetString("(Learnable)") 
                               : string.Format(Languege.GetString("Lv {0}"), level));
		}
	}
	
	public string description{
		get{
			return GetCardDescription();
		}
	}
	
	public string quantityString{
        get{
            // Shows the total copies allowed: extraQuantity 2 gives "X 3", and 0 gives an empty
            // string. data must be non-null.
            return data.extraQuantity > 0 ? "X " + (1 + data.extraQuantity)
            : string.Empty;
        }
	}
	public string rateString{
        get{
            // Formats extraDrawRate as a whole percent. For example, rateLevel 2 with levelRate
            // 0.05 shows 10%.
            return data.rateLevel > 0 ? string.Format(Languege.GetString("Extra Rate: {0:0%}"), extraDrawRate)
                : string.Empty;
        }
	}
	
	public bool locked{
		get{
			// An unlockLvl of 0 means the card is never locked, whatever the host level.
			return desc.unlockLvl != 0 && desc.unlockLvl > hostinfo.level;
		}
	}
	
	public Secret.CardType type{
		get{
			return desc.type;
		}
	}
	
	public float drawRate{
		get{
            // Without data the rate grows with card level; with data it grows with data.rateLevel
            // instead. With drawRate 0.1, levelRate 0.02 and level 3, the result is 0.16 without
            // data; with data and rateLevel 1 it is 0.12.
            return data == null? desc.drawRate + desc.levelRate * level: 
                desc.drawRate + extraDrawRate;
		}
	}
	
	public int maxQuantity{
		get{
			// Each extraQuantity point allows one more copy in hand at once.
			return data == null? 1: 1 + data.extraQuantity;
		}
	}
	
	public float extraDrawRate{
		get{
            return data == null? 0: data.rateLevel * desc.levelRate; 
		}
	}
	
	public float value{
		get{
			// The level bonus counts only levels above the first, so level 0 and level 1 add
			// nothing. With value 10, valueLevel 3, level 4, valuePwr 2 and power 1: 10 + 9 + 2 =
			// 21.
			return desc.value + desc.valueLevel * Mathf.Max(0, level - 1) + desc.valuePwr * power;
		}
	}
	
	public int weight{
		get{
            // With data, priority is added. Without data, host level / 10 is added using integer
            // division (level 25 adds 2), or 0 when there is no host.
            return bonusWeight 
                + desc.weight 
                + (data == null? 
                    (hostinfo == null ? 0 
                     : hostinfo.level / 10)
                        : data.priority);
		}
	}
	
	public string image{
		get{
			return desc.image;
		}
	}
	
	public string weightImage{
		get{
			// Builds the sprite name from the current weight, for example "numbers_7".
			return "numbers_" + weight;
		}
	}
	
	public string frame{
		get{
			// Any type other than red, yellow or green gets "card4".
			return type == Secret.CardType.Card_Red? "card3": 
            type == Secret.CardType.Card_Yellow? "card2": 
            type == Secret.CardType.Card_Green? "card5": 
            "card4";
		}	
	}
	
	public bool active{
		get{
			return handQuantity < maxQuantity;
		}
	}
	
	public int power{
		get{
			return data == null? 0: data.power;
		}
	}

    public System.Func<Body, Body, HitResult> effect{
		get{
			// effect and canUse build a new delegate on every read from the current value, level
			// and power, so they reflect upgrades; ComboInfo caches its delegates instead.
			return EffectManager.CreateEffect(desc.effect, value, level, power);
		}
	}
	
	public System.Func<Body, Body, bool> canUse{
		get{
			return EffectManager.IsUsable(desc.effect, value, level, power);
		}
	}
	
	public bool showExtraRate{
		get{
			// Both flags read data directly, so they only work for cards that have data.
			return data.rateLevel > 0;
		}
	}
	
	public bool showExtraQuantity{
		get{
			return data.extraQuantity > 0;
		}
	}

	public bool PowerUp()
	{
		// The cost comes from the skillCsvs row for level + 1. On success the level rises on both
		// this object and data, keeping them equal, and the game saves. On failure nothing changes
		// and false is returned.
		if(ItemInfo.ConsumeItems(GetLevelUpPowerMaterials(), false)){
			this.level ++;
			data.level ++;
			UserData.Save();
			return true;
		}
		return false;
	}
	
	public bool Enhance(EnhanceType type)
	{
		// The materials are looked up before the counter is raised, so the cost is for the next
		// step of that stat. Only the matching counter is raised; the default branch still saves
		// and returns true.
		if(ItemInfo.ConsumeItems(GetLevelUpSpecialMaterials(type), false)){
			switch (type) {
			case EnhanceType.rateLevel:
				data.rateLevel++;
                break;
            
			case EnhanceType.priority:
                data.priority++;
                break;
                
			case EnhanceType.extraQuantity:
                data.extraQuantity++;
                break;
                
			case EnhanceType.power:
                data.power++;
                break;
            default:
                break;
			}
			
			UserData.Save();
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Collects the upgrade options for the UI. Level-up is offered when the hero level exceeds the
	/// card level and the card is unlocked. Enhancements are offered only for learned cards (level
	/// &gt; 0), each capped by the skillCsvs row for the current card level. Yellow cards never get
	/// priority. For example, at level 2 with skillR 1 and rateLevel 0, a rate enhancement is
	/// offered.
	/// </summary>
	public List<CardPowerUpInfo> GetPowerUps(int heroLevel)
	{
        var ups = new List<CardPowerUpInfo>();
        if(heroLevel > level && !locked)
            ups.Add(GetPowerUpInfo());
        if(level > 0){
            
			// Caps come from the row for the card level, while costs come from the row for the
			// stat value + 1.
			Secret.SkillDesc upgrade = GameData.data.skillCsvs[level];
			
			if(data.power < upgrade.skillP)
                ups.Add(GetEnhanceInfo(EnhanceType.power));
			
			if(data.rateLevel < upgrade.skillR)
                ups.Add(GetEnhanceInfo(EnhanceType.rateLevel));
			
            if(data.priority < upgrade.skillO && type != Secret.CardType.Card_Yellow)
                ups.Add(GetEnhanceInfo(EnhanceType.priority));
			
			if(data.extraQuantity < upgrade.skillN)
                ups.Add(GetEnhanceInfo(EnhanceType.extraQuantity));
            }
            
        return ups;
	}
	
	public CardPowerUpInfo GetPowerUpInfo(){
		
		CardPowerUpInfo info = new CardPowerUpInfo();
		// At level 0 this is a "Learn" option with no title and the plain description. Otherwise
		// it is an "Upgrade" option whose description shows the per-level gains.
		info.txt = (level == 0? "Learn": "Upgrade");
		info.type = EnhanceType.level;
		info.cardInfo = this;
		info.buttonImage = "btn-up-4";
		info.title = (level == 0? null: Languege.GetImageString("title-power-up"));
		info.materials = GetLevelUpPowerMaterials();
		info.description = level == 0? description: GetLevelUpDescription();
        // Bound to PowerUp on this instance; invoking it returns whether the level-up succeeded.
        info.action = PowerUp;
		
		return info;
	}
	
	public CardPowerUpInfo GetEnhanceInfo(EnhanceType type)
	{
		CardPowerUpInfo info = new CardPowerUpInfo();
		info.type = type;
		info.txt = "Enhance";
		info.cardInfo = this;

		info.title = Languege.GetImageString("txt-title-enhance");
		info.materials = GetLevelUpSpecialMaterials(type);
		info.description = GetEnhanceDescription(type);
		
		// The closure captures type, so each option enhances only its own stat.
		info.action = delegate
        {
            return Enhance(type);
        };
		
		// Types without a case, including level, leave buttonImage unset.
		switch (type) {
		case EnhanceType.rateLevel:
			info.buttonImage = "btn-up-3";
            break;
        
		case EnhanceType.priority:
			info.buttonImage = "btn-up";
            break;
            
		case EnhanceType.extraQuantity:
			info.buttonImage = "btn-up-2";
            break;
            
		case EnhanceType.power:
			info.buttonImage = "btn-up-5";
            break;
        default:
            break;
		}
		
		return info;
	}
	
	private List<ItemInfo> GetLevelUpPowerMaterials()
	{
		var items = new List<ItemInfo>();
		// skillCsvs must have an entry for level + 1; that row's skillCost becomes a single money
		// cost.
		Secret.SkillDesc upgrade = GameData.data.skillCsvs[level + 1];
		items.Add(ItemInfo.CreateMoney(upgrade.skillCost));
		
		return items;
	}

    private List<ItemInfo> GetLevelUpSpecialMaterials(EnhanceType type)
	{
        var items = new List<ItemInfo>();
				
		switch (type) {
		case EnhanceType.rateLevel: {
                var upgrade = GameData.data.skillCsvs[data.rateLevel + 1];
                // rItems, oItems, nItems and pItems are flat pairs: an even index holds an item id
                // and the next index its count. Their length must be even.
                for (var i = 0; i < upgrade.rItems.Length; i += 2) {
                    items.Add(ItemInfo.CreateItem(upgrade.rItems[i], upgrade.rItems[i + 1], 1));
                }
            }
            break;
            
        case EnhanceType.priority: {
                var upgrade = GameData.data.skillCsvs[data.priority + 1];
                for (var i = 0; i < upgrade.oItems.Length; i += 2) {
                    items.Add(ItemInfo.CreateItem(upgrade.oItems[i], upgrade.oItems[i + 1], 1));
                }
            }
            break;
            
        case EnhanceType.extraQuantity: {
                var upgrade = GameData.data.skillCsvs[data.extraQuantity + 1];
                for (var i = 0; i < upgrade.nItems.Length; i += 2) {
                    items.Add(ItemInfo.CreateItem(upgrade.nItems[i], upgrade.nItems[i + 1], 1));
                }
            }
            break;
            
        case EnhanceType.power: {
                var upgrade = GameData.data.skillCsvs[data.power + 1];
                for (var i = 0; i < upgrade.pItems.Length; i += 2) {
                    items.Add(ItemInfo.CreateItem(upgrade.pItems[i], upgrade.pItems[i + 1], 1));
                }
            }
            break;
        }
        return items;
    }

	private string GetCardDescription()
    {
        // Aliases are rewritten first so that <counter>, <burn>, <poison> and <bleed> are filled
        // by the <rate> and <dot> steps; running them later would leave those tags raw.
        // <rate>/<rate2> and <seal>/<sealR> do not overlap, because the closing bracket differs.
        var des = desc.description;
        des = des.Replace("<counter>", "<rate>");
        des = des.Replace("<burn>", "<dot>");
        des = des.Replace("<poison>", "<dot>");
        des = des.Replace("<bleed>", "<dot>");
        // Adds the host's attack. For example, value 21 and atk 30 gives
        // "<color=green>51</color>".
        des = IntNormal(des, "<rate>", value + hostinfo.atk.IntValue);
        des = IntNormal(des, "<rate2>", value * 2f + hostinfo.atk.IntValue);
        des = IntNormal(des, "<value>", value);
        des = IntNormal(des, "<seal>", 3 + power);
        // 10% plus 1% per level: level 5 gives 0.15, shown as 15%.
        des = PercentNormal(des, "<sealR>", 0.1f + level / 100f);
        // Level 0 or 1 gives 2, and level 4 gives 5.
        des = IntNormal(des, "<sunder>", Mathf.Max(1, level) + 1);
        des = IntNormal(des, "<dot>", EffectManager.Dot(5, level, power));
        des = StringReplace(des);
        return des;
    }
    
    string StringReplace(string s){
        var ss = s;
        ss = ss.Replace("<cb>", "<color=blue>");
        ss = ss.Replace("<cp>", "<color=purple>");
        ss = ss.Replace("<cg>", "<color=green>");
        ss = ss.Replace("</c>", "</color>");
        // Turns the two-character backslash-n sequence stored in the text into a real newline.
        ss = ss.Replace("\\n", "\n");
        return ss;
    }

    /// <summary>
    /// Like GetCardDescription, but each number is followed by its gain for one more card level.
    /// &lt;seal&gt; does not depend on level, so it is shown without a gain.
    /// </summary>
    private string GetLevelUpDescription() {

        var des = desc.description;
        des = des.Replace("<counter>", "<rate>");
        des = des.Replace("<burn>", "<dot>");
        des = des.Replace("<poison>", "<dot>");
        des = des.Replace("<bleed>", "<dot>");
        des = IntUpgrade(des, "<rate>", value + hostinfo.atk.IntValue, desc.valueLevel);
        des = IntUpgrade(des, "<rate2>", value * 2f + hostinfo.atk.IntValue, desc.valueLevel * 2);
        des = IntUpgrade(des, "<value>", value, desc.valueLevel);
        des = IntNormal(des, "<seal>", 3 + power);
        des = PercentUpgrade(des, "<sealR>", 0.1f + level / 100f, 1 / 100f);
        des = IntUpgrade(des, "<sunder>", Mathf.Max(1, level) + 1, 1);
        // The dot gain is Dot at level + 1 minus Dot at the current level.
        des = IntUpgrade(des, "<dot>", EffectManager.Dot(5, level, power), EffectManager.Dot(5, level + 1, power) - EffectManager.Dot(5, level, power));
        des = StringReplace(des);
        return des;
    }
    
    /// <summary>
    /// Shows the gain from one more power point: valuePwr per point for value-based tags, +1 for
    /// &lt;seal&gt;, and a fixed +1 for &lt;dot&gt;. Level-only tags are shown plainly.
    /// </summary>
    string GetPowerUpDescription() {

        var des = desc.description;
        des = des.Replace("<counter>", "<rate>");
        des = des.Replace("<burn>", "<dot>");
        des = des.Replace("<poison>", "<dot>");
        des = des.Replace("<bleed>", "<dot>");
        des = IntUpgrade(des, "<rate>", value + hostinfo.atk.IntValue, desc.valuePwr);
        des = IntUpgrade(des, "<rate2>", value * 2f + hostinfo.atk.IntValue, desc.valuePwr * 2);
        des = IntUpgrade(des, "<value>", value, desc.valuePwr);
        des = IntUpgrade(des, "<seal>", 3 + power, 1);
        des = PercentNormal(des, "<sealR>", 0.1f + level / 100f);
        des = IntNormal(des, "<sunder>", Mathf.Max(1, level) + 1);
        des = IntUpgrade(des, "<dot>", EffectManager.Dot(5, level, power), 1);
        des = StringReplace(des);
        return des;
    }
    
    string IntNormal(string des, string keyword, float value){
        // Rounds with Utils.RoundToInt and wraps the result in green.
        return des.Replace(keyword, "<color=green>" + Utils.RoundToInt(value) + "</color>");
    }
    
    string PercentNormal(string des, string keyword, float value){
        return des.Replace(keyword, string.Format("<color=green>{0:0%}</color>", value));
    }
    
    string IntUpgrade(string des, string keyword, float value1, float value2){
        // The gain shown is the difference of rounded totals, not the rounded increment. For
        // value1 10.4 and value2 0.3: round(10.7) − round(10.4) = 11 − 10, shown as "10+1". A
        // small increment can show +0.
        return des.Replace(keyword, Utils.RoundToInt(value1) + "<color=green>+" + (Utils.RoundToInt(value2 + value1) - Utils.RoundToInt(value1)) + "</color>");
    }
    
    string PercentUpgrade(string des, string keyword, float value1, float value2){
        // Both numbers are formatted as whole percents, so 0.15 and 0.01 show as 15% and +1%.
        return des.Replace(keyword, string.Format("{0:0%}<color=green>+{1:0%}</color>", value1, value2));
    }
    
    string GetEnhanceDescription(EnhanceType type)
    {
        switch (type) {
            
        case EnhanceType.rateLevel:
            // Passes the total extra rate after the enhancement: levelRate × (rateLevel + 1).
            // Priority passes the current and next weight, quantity passes the current and next
            // copy limits, power uses GetPowerUpDescription, and any other type yields an empty
            // string.
            return StringReplace(string.Format(Languege.GetString("enhanceRateString"), 
                                         desc.levelRate * (data.rateLevel + 1)));
            
        case EnhanceType.priority:
            return StringReplace(string.Format(Languege.GetString("enhancePriorityString"), 
                                         weight, 1 + weight));
            
        case EnhanceType.extraQuantity:
            return StringReplace(string.Format(Languege.GetString("enhanceQuantityString"), 
                                         1 + data.extraQuantity, 2 + data.extraQuantity));
            
        case EnhanceType.power:
            return GetPowerUpDescription();
        default:
            break;
        }
        return string.Empty;
    }
	
	public Secret.CardDesc desc{
		get{
            // Loads from cardCsvs on first read. If the id is missing, a warning is logged and
            // null is returned; _desc stays null, so every later read looks up and warns again.
            // Init runs only after a successful load.
            if(_desc == null){
                if(GameData.data.cardCsvs.TryGetValue(id, out _desc))
                    Init();
                else
                    Debug.LogWarning("Invalid Card Id: " + id);
            }

            return _desc;
		}
	}
	
	private void Init()
	{
	}

	public Card DrawCard()
	{
        // The count goes up before the card exists, and the onRemove closure brings it down.
        // handQuantity stays correct only if onRemove runs once per drawn card. effect and canUse
        // are captured as they stand at draw time.
        ++handQuantity;
        var card = Card.Create();
        card.type = type;
        card.weight = weight;
        card.image1 = image;
        card.onRemove = delegate
        {
            --handQuantity;
        };
        card.effect = effect;
        card.canUse = canUse;
        card.name1 = cardName;
        card.anim1 = desc.anim;
        return card;
	}
    
    /// <summary>
    /// Builds a green two-sided card with no CardInfo behind it. UnityEngine's integer Random.Range
    /// excludes its upper bound, so the weight is 1 to 9. Both names pass through
    /// Languege.GetString.
    /// </summary>
    public static Card DrawStandardCard(string image1, string image2, string name1, string name2, 
        string anim1, string anim2, string comboanim)
	{
        var card = Card.Create();
        card.type = Secret.CardType.Card_Green;
        card.weight = Random.Range(1, 10);
        card.image1 = image1;
        card.image2 = image2;
        card.anim1 = anim1;
        card.anim2 = anim2;
        card.comboAnim = comboanim;
        card.name1 = Languege.GetString(name1);
        card.name2 = Languege.GetString(name2);
        return card;
	}
	
    /// <summary>
    /// hostinfo is optional; weight copes with a null host, but name, locked and description do
    /// not.
    /// </summary>
    public static CardInfo CreateCardInfo(int id, int level, CardData data, HeroInfo hostinfo = null)
	{
        return new CardInfo {
            id = id,
            level = level,
            data = data,
            hostinfo = hostinfo
        };
	}
}

/// <summary>
/// One upgrade option as shown in the UI: display strings, the materials it costs and an action
/// returning whether it succeeded.
/// </summary>
public class CardPowerUpInfo{
	
	public CardInfo cardInfo;
	public string title;
	public string txt;
	public string description;
	public string buttonImage;
	public List<ItemInfo> materials;
	public System.Func<bool> action;
	public EnhanceType type;
	
	public bool canUpgrade{
		get{
			// Only checks whether the materials can be consumed; the actual consumption happens
			// inside action.
			return ItemInfo.CheckConsumeItems(materials);
		}
	}
}
/// <summary>
/// A rune set bonus for one suit. level picks one of the three description and effect entries, so
/// it must be 1 to 3. num is the number of runes that level needs, filled in as 2 × level by
/// RebuildRuneSuits.
/// </summary>
[System.Serializable]
public class RuneSuitInfo {
	
	public int id;
    public int level;
	public int num;
	
	private Model.RuneDesc _desc;

    public string name{
        get{
            return desc.name;
        }   
    }
	
	public string description{
		get{
			return descriptions[level - 1];
		}
	}
	
    public Model.EffectType effect{
		get{
			return effects[level - 1];
		}	
	}

    public string[] descriptions{
		get{
			// Both arrays are rebuilt on every read from the three numbered desc fields.
			return new string[]{desc.desc1, desc.desc2, desc.desc3};
		}	
	}
	
    public Model.EffectType[] effects{
		get{
			return new Model.EffectType[]{desc.effect1, desc.effect2, desc.effect3};
		}	
	}
	
	public Model.RuneDesc desc{
		get{
			
			if(_desc == null){
				// Same lazy load as CardInfo.desc, but with no Init step; a missing id warns and
				// returns null.
				if(!GameData.data.runeCsvs.TryGetValue(id, out _desc))
					Debug.LogWarning("Invalid Rune id:" + id);
			}
			return _desc;
		}
	}
}

/// <summary>
/// Runtime state of a hero or enemy. Stats are computed from desc, level, propBonus and runes;
/// cards, combos and rune suits are derived from them. data links to the saved HeroData, and
/// unlocked, progress, AddExp and the rune methods require it.
/// </summary>
[System.Serializable]
public class HeroInfo {
	
	public int id;
    public int level = 1;

    /// <summary>
    /// Assigned from rounded ints in RefreshProperties, then raised per rune through Enhance.
    /// </summary>
    public Model.PropertyFloat hp, def, atk, crt, dodge;

    public int redCardBonusWeight;
    
    [System.NonSerialized]
	public ItemInfo item;
	public bool isBoss;
	public bool isShop;
	
	public bool aiWillCombo = true;
	public bool aiWillSpecialCard = true;
	
	/// <summary>
	/// Makes Init run its work only once per instance.
	/// </summary>
	public bool inited;
	
	/// <summary>
	/// Multiplier applied to base hp, def and atk in RefreshProperties.
	/// </summary>
	private float _propBonus = 1;
	public float drawRate;

    public int[] cards;
    public int[] cardLevels;
    
	[System.NonSerialized]
	public HeroData data;
	
	[System.NonSerialized]
    private Model.HeroDesc _desc;
    [System.NonSerialized]
    private Model.WsoundDesc _wSound;
    [System.NonSerialized]
    private Model.HsoundDesc _hSound;
    [System.NonSerialized]
    private Model.LevelDesc _lvlDesc;
    [System.NonSerialized]
    private List<ItemInfo> _runes;
    [System.NonSerialized]
    private List<CardInfo> _cardinfos;
    public List<ComboInfo> combos = new List<ComboInfo>();
    public List<RuneSuitInfo> runeSuits = new List<RuneSuitInfo>();

    public int coins{
        get{
            // Picks the boss or normal drop from the table row for this level; coins, exp and heal
            // all go through lvlDesc.
            return isBoss ? lvlDesc.bossDropMoney: lvlDesc.dropMoney;
        }
    }
    public int exp{
        get{
            return isBoss ? lvlDesc.bossDropExp : lvlDesc.dropExp;
        }
    }
    public int heroExp{
        get{
            if(data == null)
                return 0;
            return data.exp;
        }
    }
    public int heal{
        get{
            return lvlDesc.killHeal;
        }
    }
	
	public bool isRight{
		get{
			return desc.isRight;
		}
	}
	
	public float propBonus{
		get{
			return _propBonus;
		}
		
		set{
			// Recomputes stats only when the value actually changes, so setting the default 1
			// again does nothing.
			if(_propBonus != value){
				_propBonus = value;
				RefreshProperties();
			}
		}
	}
	
	public bool unlocked{
		get{
			return data.unlocked;
		}
	}
	
	public string headImage{
		get{
			return desc.headImage;
		}
	}

    public string bone
    {
        get{
            return desc.bone;
        }
    }

    public string cardImage{
        get{
            return desc.cardImage;
        }
    }
    
    public string cardImage2{
        get{
            return desc.cardImage2;
        }
    }
    public string cardName
    {
        get{
            return desc.attackName;
        }
    }
    public string cardName2{
        get{
            return desc.modeName;
        }
    }
    public int cardAmount
    {
        get{
            return desc.cardAmount;
        }
    }
	
    public Model.EffectType modeEffect{
		get{
			return desc.modeEffect;
		}
	}

	public Model.HeroDesc desc
	{
		get{
			if(_desc == null){
				if(!GameData.data.heroCsvs.TryGetValue(id, out _desc))
					Debug.LogWarning("Invalid Hero Id: " + id);
			}

			return _desc;
		}
	}

    public Model.WsoundDesc wSound
    {
        get{
            if(_wSound == null){
                // The sound ids come from desc enums cast to int; a failed lookup warns and
                // retries on the next read.
                if(!GameData.data.wSoundCsvs.TryGetValue((int)desc.wSound, out _wSound))
                    Debug.LogWarning("Invalid wSound Id: " + desc.wSound);
            }
            return _wSound;
        }
    }

    public Model.HsoundDesc hSound
    {
        get{
            if(_hSound == null){
                if(!GameData.data.hSoundCsvs.TryGetValue((int)desc.hSound, out _hSound))
                    Debug.LogWarning("Invalid hSound Id: " + desc.hSound);
            }
            return _hSound;
        }
    }    

    public Model.LevelDesc lvlDesc
    {
        get{
            if(_lvlDesc == null){
                // Cached for the current level; AddExp clears the cache when the level changes.
                if(!GameData.data.levelCsvs.TryGetValue(level, out _lvlDesc))
                    Debug.LogWarning("Invalid Level Id: " + level);
            }
            return _lvlDesc;
        }
    }

	public List<ItemInfo> runes{
		get{
			// Built once from the saved rune ids, one item each. It stays null when data is null.
			// RefreshRunes clears the cache so it is rebuilt.
			if(data != null && _runes == null)
                _runes = data.runes.ConvertAll(new System.Converter<int, ItemInfo>(
                    delegate(int id) {
                        return ItemInfo.CreateItem(id, 1, 1);
                    }));

			return _runes;
		}
	}
	
	public int[] progress{
		get{
			return data.progress;
		}
	}
	
	/// <summary>
	/// Built lazily through one of three paths: a hero with data but no saved cards, a hero with
	/// saved cards, or anything else. The red-card bonus weight is then applied. RefreshProperties
	/// and AddExp clear the cache to force a rebuild.
	/// </summary>
	public List<CardInfo> cardinfos{
		get{
			if(_cardinfos == null){
                _cardinfos = new List<CardInfo>();
                // First build for a saved hero. Each nonzero card id gets a CardInfo and a
                // matching CardData at level 1 if unlockLvl is 0, otherwise level 0. The CardData
                // is appended to data.cardDatas, so later builds take the saved branch.
                if(desc.isHero && data != null){
					if(data.cardDatas.Count == 0){
						foreach (int id in desc.cards) {
							if(id == 0)
							continue;
							
							CardInfo info = new CardInfo();
							info.id = id;
							info.hostinfo = this;
							
							if(info.desc.unlockLvl == 0){
								info.level = 1;
							}
							
							_cardinfos.Add(info);
							
							CardData cdata = new CardData();
							cdata.id = id;
							cdata.level = info.level;
							
							info.data = cdata;
							data.cardDatas.Add(cdata);
							
						}
					}else{
						// Each saved CardData produces its own CardInfo bound to this hero.
						foreach (CardData cdata in data.cardDatas) {
							CardInfo info = cdata.GetInfo(this);
							_cardinfos.Add(info);
						}
					}
				}else{
					// For non-heroes, the next card needs level ≥ 2 × (cards so far) + 1: level 1
					// gives one card, 3 gives two, 5 gives three. Card level is 1 + (level −
					// unlockLvl) / stepLvl, so stepLvl must be nonzero. For example, level 10,
					// unlockLvl 4 and stepLvl 3 give card level 3. Cards not yet unlocked stay at
					// level 0.
					foreach (int id in desc.cards) {
						if(id == 0 || (!desc.isHero && level < _cardinfos.Count * 2 + 1))
							continue;
						CardInfo info = new CardInfo();
						
						info.id = id;
						info.hostinfo = this;
					
						if(level >= info.desc.unlockLvl){
                            info.level = 1 + (level - info.desc.unlockLvl) / info.desc.stepLvl;
						}
						
						_cardinfos.Add(info);
					}
				}
                // Runs after every rebuild, so red cards always carry the bonus weight current at
                // build time.
                _cardinfos.ForEach(delegate(CardInfo ci) {
                    if (ci.type == Secret.CardType.Card_Red)
                        ci.bonusWeight = redCardBonusWeight;
                });
			}
			
			return _cardinfos;
		}
	}

    public static HeroInfo CreateHeroInfo(int id, int level, bool isBoss, float propBonus = 1)
	{
        // Builds through HeroData.CreateData(...).GetInfo(). isBoss is set after propBonus, and
        // propBonus refreshes stats only if it differs from 1.
        var info = HeroData.CreateData(id, level).GetInfo();
        info.propBonus = propBonus;
		info.isBoss = isBoss;
		return info;
	}
	
	public static HeroInfo GetInfo(HeroData herodata)
	{
        return new HeroInfo {
            id = herodata.id,
            level = herodata.level,
            data = herodata
        };
	}

    /// <summary>
    /// Stats are computed before combos are built; the inited flag stops a second call from doing
    /// either again.
    /// </summary>
    public void Init()
	{
		if(inited)
		return;
		
		inited = true;
		
		RefreshProperties();
		
		BuildCombos();
	}

	public float GetExpProgress()
	{
		// Multiplying by 1f forces float division: 50 exp out of a 200 requirement gives 0.25.
		return heroExp * 1f / GameData.data.levelCsvs[level].exp;
	}
	
	/// <summary>
	/// Each pass spends the current level's requirement and carries the remainder, up to level 20.
	/// For example, at level 3 needing 100 and level 4 needing 120, a total of 250 exp reaches
	/// level 5 with 30 left. At level 20, exp keeps accumulating. Save is called with the flag
	/// every time; the caches are reset only when the level changed.
	/// </summary>
	public void AddExp(int value, bool save = true)
	{
		data.exp += value;
		bool shouldSave = false;
		while(data.level < 20 && data.exp >= GameData.data.levelCsvs[data.level].exp){
			data.exp -= GameData.data.levelCsvs[data.level].exp;
			data.level ++;
			shouldSave = true;
		}
		
		UserData.Save(save);
		if(shouldSave){
			// level must be synced before RefreshProperties, because the stats read level.
			level = data.level;
			RefreshProperties();
			_lvlDesc = null;
			_cardinfos = null;
		}
	}
	
	/// <summary>
	/// Rebuilds stats from scratch. crt, dodge and redCardBonusWeight are reset so that rune suit
	/// effects apply anew each time. For example, hp 100, hpLevel 10, level 5 and propBonus 1.2
	/// give 180. Heroes and bosses keep desc.drawRate; others get 2.5% of it per level, so 1.0 at
	/// level 8 becomes 0.2.
	/// </summary>
	public void RefreshProperties(){
		crt = 0;
		dodge = 0;
		redCardBonusWeight = 0;
		hp = Utils.RoundToInt(propBonus * (desc.hp + desc.hpLevel * level));
		def = Utils.RoundToInt(propBonus * (desc.def + desc.defLevel * level));
		atk = Utils.RoundToInt(propBonus * (desc.atk + desc.atkLevel * level));
		
		if(desc.isHero || isBoss){
			drawRate = desc.drawRate;
		}else{
			drawRate = desc.drawRate * 0.025f * level;
		}
		
		// Runes are applied on top of the base stats, so this must follow the base assignments.
		if(data != null)
			RefreshRunes();
		
		RefreshCards();
	}
	
	private void RefreshCards(){
		_cardinfos = null;
	}
	
	private void BuildCombos(){
		// When aiWillCombo is false the list stays empty, so GetCombo returns null.
		combos.Clear();
		if(aiWillCombo)
		foreach (int i in desc.combo) {
			combos.Add(ComboInfo.CreateInfo(i));
		}
	}
	
	/// <summary>
	/// Returns the first combo with a matching combo value, or null.
	/// </summary>
	public ComboInfo GetCombo(int combo){
		return combos.Find(delegate(ComboInfo c) {
			return c.combo == combo;
		});
	}
	
	public bool IsRuneEquiped(ItemInfo item){
		// True when any equipped rune has the same id; this is the negation of TrueForAll.
		return !runes.TrueForAll(delegate(ItemInfo rune) {
			if(rune.id == item.id)
			return false;
			return true;
		});
	}
	
	/// <summary>
	/// Replaces whatever rune sits in the same slot: one occurrence of the old id goes back to the
	/// inventory, the new id is added, and one unit of it is consumed. Only RefreshProperties
	/// rebuilds the runes cache and stats, and it runs only when save is true; callers passing
	/// false must call it themselves afterwards.
	/// </summary>
	public void EquipRune(ItemInfo item, bool save = true)
	{
		ItemInfo last =	runes.Find(delegate(ItemInfo r) {
			return r.slot == item.slot;
		});
		if(last != null && data.runes.Remove(last.id))
			UserData.Instance.itemMgr.AddItem(last.id, 1, false);

		data.runes.Add(item.id);

		UserData.Instance.itemMgr.Consume(item.id, 1, false);
		
		UserData.Save(save);
		
		if(save)
			RefreshProperties();
	}
	
	public void UnEquipRune(ItemInfo item, bool save  = true)
	{
		// Removes one occurrence of the id. If the rune is not equipped, nothing happens,
		// including no save.
		if(data.runes.Remove(item.id)){
			UserData.Instance.itemMgr.AddItem(item.id, 1, false);
			UserData.Save(save);
			if(save)
				RefreshProperties();			
		}
	}
	
	private void RefreshRunes()
	{
		// Clears the cache so runes is rebuilt from data.runes before flat hp, atk and def are
		// added per rune.
		_runes = null;
		foreach (ItemInfo rune in runes) {
            hp.Enhance(0, rune.runeHp);
            atk.Enhance(0, rune.runeAtk);
            def.Enhance(0, rune.runeDef);
		}
		
		RebuildRuneSuits();
		
		RefreshCards();
	}
	
	/// <summary>
	/// Sorts the cached runes by suit id so that runes of the same suit sit next to each other,
	/// then counts each run. A run of n ≥ 2 adds suit entries for levels 1 to n/2 (integer
	/// division), needing 2, 4, 6 runes. For example, five runes of one suit give levels 1 and 2. A
	/// single rune gives nothing. The sort changes the order of the cached list.
	/// </summary>
	public void RebuildRuneSuits()
	{
		runeSuits.Clear();
		
		runes.Sort(delegate(ItemInfo a, ItemInfo b) {
			return a.desc.suitId.CompareTo(b.desc.suitId);
		});
		
		// lastNum starts at 0, so the first rune never triggers a flush.
		int lastId = -1;
		int lastNum = 0;
		
		foreach (ItemInfo rune in runes) {
			if(rune.desc.suitId != lastId){
				if(lastNum > 1){
					int num = lastNum / 2;
					for(int i = 1; i <= num; i ++){
						RuneSuitInfo info = new RuneSuitInfo();
                        info.id = lastId;
                        info.num = i * 2;
                        info.level = i;
                        runeSuits.Add(info);
                        
                    }
				}
				
				lastId = rune.desc.suitId;
				lastNum = 1;
			}else{
				lastNum ++;
			}
		}
		
		// Flushes the last run, which the loop only closes when the suit id changes.
		if(lastNum > 1){
			int num = lastNum / 2;
			for(int i = 1; i <= num; i ++){
				RuneSuitInfo info = new RuneSuitInfo();
                info.id = lastId;
                info.num = i * 2;
                info.level = i;
				runeSuits.Add(info);
			}
		}
		
		foreach (RuneSuitInfo info in runeSuits) {
			// Every level up to the highest is listed, so a four-rune suit applies both its level
			// 1 and level 2 effects to this hero.
			EffectManager.CreateRuneEffect(info.effects[info.level - 1]).Invoke(this);
		}
	}
}
/// <summary>
/// Terrain looked up lazily by id, with the background resource path and battle music derived from
/// the background name.
/// </summary>
[System.Serializable]
public class TerrainInfo {
	
	public int id;
	
	private Secret.TerrainDesc _desc;
	
	public Secret.TerrainDesc desc{
		get{
			if(_desc == null){
				if(!GameData.data.terrainCsvs.TryGetValue(id, out _desc))
					Debug.LogWarning("Invalid Terrain Id: " + id);
			}
			
			return _desc;
		}
	}
	
	public string background{
		get{
            return "bgs/" + desc.background;
		}
	}
	
	public string bgm{
		get{
			// Any background not listed here falls back to "bgm-battle1".
			switch (desc.background) {
				
			case "OrcForest":
            case "Prairie":
                return "bgm-battle1";
				
			case "FogForest":
            case "PrairieNight":
                return "bgm-battle2";
				
			case "Grave":
                return "bgm-battle3";
				
			case "Dragon":
                return "bgm-battle4";
				
			default:
				break;
			}
			return "bgm-battle1";
		}
	}

	public static TerrainInfo CreateInfo(int id){
        return new TerrainInfo {
            id = id
        };
	}
}
[System.Serializable]
public class PlayerInfo {
}
/// <summary>
/// A combo move looked up lazily by id. Unlike CardInfo, effect and canUse are built once, with
/// level 1 and power 0, and then cached. GetCombo matches on its combo value.
/// </summary>
[System.Serializable]
public class ComboInfo {
	
	public int id;

    private System.Func<Body, Body, HitResult> _effect;
    
    private System.Func<Body, Body, bool> _canUse;
	
	[System.NonSerialized]
	private Model.ComboDesc _desc;
	
    public int combo{
        get{
            return desc.combo;
        }
    }
    
    public int weight{
        get{
            return desc.weight;
        }
    }
    
    public string name{
        get{
            return desc.name;
        }
    }
    public string anim{
        get{
            return desc.anim;
        }
    }
	
	public System.Func<Body, Body, HitResult> effect{
		get{
			if(_effect == null){
				_effect = EffectManager.CreateEffect(desc.effect, desc.value, 1, 0);
			}
			return _effect;
		}
	}

    public System.Func<Body, Body, bool> canUse{
		get{
			if(_canUse == null){
				_canUse = EffectManager.IsUsable(desc.effect, desc.value, 1, 0);
			}
			return _canUse;
		}
	}
	
	public Model.ComboDesc desc{
		get{
			if(_desc == null){
				if(!GameData.data.comboCsvs.TryGetValue(id, out _desc))
					Debug.LogWarning("Invalid combo id:" + id);
			}
			
			return _desc;
		}
	}
	
	public static ComboInfo CreateInfo(int id)
	{
        return new ComboInfo {
            id = id
        };
	}
}
