/*
 * Holds one gun's scroll item. AssignItemProperties stores the item's index, its configuration
 * entry and its key (the AllGuns name rebuilt from usedGameIndex), then fills the picture, name,
 * price, currency icon and lock. The selection badge is shown or hidden separately. The stat
 * methods read the saved level from PlayerPrefs under "WeaponLevel" plus the key, so
 * AssignItemProperties must run before any of them.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>The scroll item of one gun. Its stats grow by the weapon's per-level gains.</summary>
public class WeaponScrollItem : MonoBehaviour
{
    public int index;
    public string key;
    public WeaponProperties.Weapons weapon;

    public Image gunImage;
    public Text gunName, gunPrice, selectionText;
    public GameObject cashImage, medalImage, lockImage, selectionBadge;

    public float damage, range, accuracy;

    public void AssignItemProperties(int index, WeaponProperties.Weapons weapon, Sprite sprite, string name, string price,
        string currency, bool hasUnlocked, int usedGameIndex)
    {
        this.index = index;
        this.weapon = weapon;
        key = ((GameState.AllGuns) usedGameIndex).ToString();

        gunImage.sprite = sprite;
        gunName.text = name;
        gunPrice.text = price;
        cashImage.SetActive(currency == "soft");
        medalImage.SetActive(currency != "soft");
        AssignPurchasedProperty(hasUnlocked);
    }

    public void AssignPurchasedProperty(bool hasUnlocked)
    {
        lockImage.SetActive(!hasUnlocked);
    }

    public void EnableSelection(string label)
    {
        selectionBadge.SetActive(true);
        selectionText.text = label;
    }

    public void DisableSelection()
    {
        selectionBadge.SetActive(false);
    }

    /// <summary>Stats at the stored level; an unbought gun shows its level 1 stats.</summary>
    public void CalculateStats()
    {
        // Example: a Pistol saved at level 3 gives 2 gains, so damage is 30 + 5 × 2 = 40, range 24
        // and accuracy 66.
        int gains = Level() - 1;
        damage = weapon.damage + weapon.damagePerLevel * gains;
        range = weapon.range + weapon.rangePerLevel * gains;
        accuracy = weapon.accuracy + weapon.accuracyPerLevel * gains;
    }

    public float CalculateNextLevelDamage()
    {
        // Multiplies by the level itself rather than level − 1. A level 3 Pistol gives 30 + 5 × 3
        // = 45.
        return weapon.damage + weapon.damagePerLevel * Level();
    }

    public float CalculateNextLevelRange()
    {
        return weapon.range + weapon.rangePerLevel * Level();
    }

    public float CalculateNextLevelAccuracy()
    {
        return weapon.accuracy + weapon.accuracyPerLevel * Level();
    }

    private int Level()
    {
        // A missing or 0 saved level counts as level 1, which is how an unbought gun shows its
        // level 1 stats.
        return Math.Max(PlayerPrefs.GetInt("WeaponLevel" + key, 0), 1);
    }
}
