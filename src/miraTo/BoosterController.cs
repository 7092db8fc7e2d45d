/*
 * Static helpers for booster types: look up a sprite by type, parse a name into a BoosterType, and
 * build localized singular, plural and description text from I2 Localization terms. ExtraSlash and
 * ExtraBamboo texts are format strings filled with BoosterController.extraSlashCount and
 * extraBambooPercent as read at the time of the call. BoosterButtonSprite pairs a booster type
 * with an active and a passive sprite.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace miraTo {
/// <summary>
/// Serializable so lists of these pairs can be edited and saved in the Unity inspector.
/// </summary>
[Serializable]
public class BoosterSpriteItem {
    public BoosterType type;
    public Sprite sprite;

    /// <summary>
    /// A linear search that returns the sprite of the first item with the type, or null when none
    /// matches. A null list throws when foreach starts.
    /// </summary>
    public static Sprite GetSprite(List<BoosterSpriteItem> items, BoosterType type) {
        foreach (var item in items) {
            if (item.type == type) {
                return item.sprite;
            }
        }
        return null;
    }
}

public class Booster {
    /// <summary>
    /// Every exception from Enum.Parse is swallowed, so null, empty or unknown names fall back to
    /// None. Matching is case-sensitive, and a numeric string parses to that number even if no
    /// member has it.
    /// </summary>
    public static BoosterType GetType(string type) {
        BoosterType result = BoosterType.None;
        try {
            result = (BoosterType)Enum.Parse(typeof(BoosterType), type);
        }
        catch { }
        return result;
    }

    /// <summary>
    /// shortName matters only for ExtraSlash and ExtraBamboo: true gives the plain term, false the
    /// formatted one with the amount. Types not listed, None among them, return null.
    /// </summary>
    public static string GetLocalizedName(BoosterType boosterType, bool shortName=false) {
        if (boosterType == BoosterType.Bomb) {
            return I2.Loc.LocalizationManager.GetTermTranslation("BOOSTER/BOMB");
        }
        else if (boosterType == BoosterType.Shield) {
            return I2.Loc.LocalizationManager.GetTermTranslation("BOOSTER/SHIELD");
        }
        else if (boosterType == BoosterType.PowerSlash) {
            return I2.Loc.LocalizationManager.GetTermTranslation("BOOSTER/POWER_SLASH");
        }
        else if (boosterType == BoosterType.Thunderbolt) {
            return I2.Loc.LocalizationManager.GetTermTranslation("BOOSTER/THUNDERBOLT");
        }
        else if (boosterType == BoosterType.DragonBreath) {
            return I2.Loc.LocalizationManager.GetTermTranslation("BOOSTER/DRAGON_BREATH");
        }
        else if (boosterType == BoosterType.ExtraSlash) {
            return shortName ? I2.Loc.LocalizationManager.GetTermTranslation("BOOSTER/EXTRA_SLASH") : string.Format(I2.Loc.LocalizationManager.GetTermTranslation("BOOSTER/PLUS_X_EXTRA_SLASH"), BoosterController.extraSlashCount);
        }
        else if (boosterType == BoosterType.ExtraBamboo) {
            // The fraction is turned into a whole percent by truncation, so 0.25 gives 25 and
            // 0.259 also gives 25.
            return shortName ? I2.Loc.LocalizationManager.GetTermTranslation("BOOSTER/EXTRA_BAMBOO") : string.Format(I2.Loc.LocalizationManager.GetTermTranslation("BOOSTER/X_PERCENT_EXTRA_BAMBOO"), (int)(BoosterController.extraBambooPercent * 100));
        }
        else {
            return null;
        }
    }

    /// <summary>
    /// Returns null for types not listed. ExtraBamboo reuses the same term as its short singular
    /// name.
    /// </summary>
    public static string GetLocalizedPluralName(BoosterType boosterType) {
        if (boosterType == BoosterType.Bomb) {
            return I2.Loc.LocalizationManager.GetTermTranslation("BOOSTER/BOMBS");
        }
        else if (boosterType == BoosterType.Shield) {
            return I2.Loc.LocalizationManager.GetTermTranslation("BOOSTER/SHIELDS");
        }
        else if (boosterType == BoosterType.PowerSlash) {
            return I2.Loc.LocalizationManager.GetTermTranslation("BOOSTER/POWER_SLASHES");
        }
        else if (boosterType == BoosterType.Thunderbolt) {
            return I2.Loc.LocalizationManager.GetTermTranslation("BOOSTER/THUNDERBOLTS");
        }
        else if (boosterType == BoosterType.DragonBreath) {
            return I2.Loc.LocalizationManager.GetTermTranslation("BOOSTER/DRAGON_BREATHS");
        }
        else if (boosterType == BoosterType.ExtraSlash) {
            return I2.Loc.LocalizationManager.GetTermTranslation("BOOSTER/EXTRA_SLASHES");
        }
        else if (boosterType == BoosterType.ExtraBamboo) {
            return I2.Loc.LocalizationManager.GetTermTranslation("BOOSTER/EXTRA_BAMBOO");
        }
        else {
            return null;
        }
    }

    /// <summary>
    /// Description texts. ExtraBamboo and ExtraSlash fill in the same amounts, computed the same
    /// way, as their long names. Returns null for types not listed.
    /// </summary>
    public static string GetLocalizedInfo(BoosterType boosterType) {
        if (boosterType == BoosterType.Bomb) {
            return I2.Loc.LocalizationManager.GetTermTranslation("BOOSTER/BOMB_TEXT");
        }
        else if (boosterType == BoosterType.Shield) {
            return I2.Loc.LocalizationManager.GetTermTranslation("BOOSTER/SHIELD_TEXT");
        }
        else if (boosterType == BoosterType.PowerSlash) {
            return I2.Loc.LocalizationManager.GetTermTranslation("BOOSTER/POWER_SLASH_TEXT");
        }
        else if (boosterType == BoosterType.Thunderbolt) {
            return I2.Loc.LocalizationManager.GetTermTranslation("BOOSTER/THUNDERBOLT_TEXT");
        }
        else if (boosterType == BoosterType.DragonBreath) {
            return I2.Loc.LocalizationManager.GetTermTranslation("BOOSTER/DRAGON_BREATH_TEXT");
        }
        else if (boosterType == BoosterType.ExtraBamboo) {
            return string.Format(I2.Loc.LocalizationManager.GetTermTranslation("BOOSTER/X_PERCENT_EXTRA_BAMBOO_TEXT"), (int)(BoosterController.extraBambooPercent * 100));
        }
        else if (boosterType == BoosterType.ExtraSlash) {
            return string.Format(I2.Loc.LocalizationManager.GetTermTranslation("BOOSTER/EXTRA_X_SLASH_TEXT"), BoosterController.extraSlashCount);
        }
        else {
            return null;
        }
    }
}
    
    /// <summary>
    /// Serializable so lists of these can be edited and saved in the Unity inspector. Each entry
    /// holds one booster type with its active and passive sprites.
    /// </summary>
    [Serializable]
    public class BoosterButtonSprite {
        public BoosterType boosterType;
        public Sprite activeSprite;
        public Sprite passiveSprite;
    }
}
