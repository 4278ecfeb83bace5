/*
 * Builds the weapon tables once, on first access to GetInstance: a Hashtable of gun entries keyed
 * by the AllGuns name, plus fixed three-level grenade and armor arrays. Callers look up a gun by
 * key and a grenade or armor level by its 1-based number. GrenadeMaxUpdates and ArmorMaxUpdates
 * give the level count, which is 3 for each.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// The weapons configuration: 12 guns, and the grenade and armor levels. Currency "soft" is cash,
/// "hard" is medals. A gun's levels run from 1 to maxUpgrades + 1.
/// </summary>
public class WeaponProperties
{
    public class Weapons
    {
        public string gunName;
        /// <summary>
        /// Set to the enum's integer value, so WeaponScrollItem can turn it back into the key name.
        /// </summary>
        public int usedGameIndex;
        /// <summary>
        /// The sort position, independent of the enum value: SMG has enum value 5 but order 2, and
        /// Revolver has value 1 but order 3.
        /// </summary>
        public int order;
        public int price;
        public string currency;
        public int upgradeCost;
        public string upgradeCurrency;
        public int maxUpgrades;
        public Sprite gunImage, gunGlow;

        // Stats at level 1, and what each level above it adds.
        public float damage, range, accuracy;
        public float damagePerLevel, rangePerLevel, accuracyPerLevel;
    }

    public class Grenade
    {
        public int price, upgradeCost;
        public string currency, upgradeCurrency;
    }

    public class Armor
    {
        public int price, upgradeCost;
        public string currency, upgradeCurrency;
    }

    private static WeaponProperties instance;

    public static WeaponProperties GetInstance => instance ?? (instance = new WeaponProperties());

    /// <summary>Weapon key (the GameState.AllGuns name) to its entry.</summary>
    public Hashtable weaponsConfiguration = new Hashtable();

    // Index = level - 1. The upgrade cost is that of the step to the next level.
    private readonly Grenade[] grenadeLevels = {
        new Grenade { price = 200, currency = "soft", upgradeCost = 1500, upgradeCurrency = "soft" },
        new Grenade { price = 300, currency = "soft", upgradeCost = 10, upgradeCurrency = "hard" },
        new Grenade { price = 400, currency = "soft", upgradeCost = 0, upgradeCurrency = "hard" }
    };

    /// <summary>
    /// Armor is priced in medals at every level. Level 1 to 2 costs 2000 cash, and 2 to 3 costs 15
    /// medals.
    /// </summary>
    private readonly Armor[] armorLevels = {
        new Armor { price = 5, currency = "hard", upgradeCost = 2000, upgradeCurrency = "soft" },
        new Armor { price = 8, currency = "hard", upgradeCost = 15, upgradeCurrency = "hard" },
        new Armor { price = 12, currency = "hard", upgradeCost = 0, upgradeCurrency = "hard" }
    };

    /// <summary>
    /// Arguments follow AddWeapon's order. For example, Revolver has order 3, price 800 cash,
    /// upgrade 400 cash, 3 upgrades, base damage 55, range 25 and accuracy 65, gaining 6, 2 and 0
    /// per level. At its top level 4, its damage is 55 + 6 × 3 = 73.
    /// </summary>
    private WeaponProperties()
    {
        // The two lowest-order guns are the starter guns and cost nothing.
        AddWeapon(GameState.AllGuns.Pistol, "手枪", 1, 0, "soft", 300, "soft", 4, 30, 20, 60, 5, 2, 3);
        AddWeapon(GameState.AllGuns.SMG, "冲锋枪", 2, 0, "soft", 400, "soft", 4, 25, 25, 50, 4, 2, 2);
        AddWeapon(GameState.AllGuns.Revolver, "左轮手枪", 3, 800, "soft", 400, "soft", 3, 55, 25, 65, 6, 2, 0);
        AddWeapon(GameState.AllGuns.Shotgun, "霰弹枪", 4, 1200, "soft", 600, "soft", 4, 90, 10, 30, 10, 1, 2);
        AddWeapon(GameState.AllGuns.AssaultRifle, "突击步枪", 5, 2000, "soft", 800, "soft", 4, 45, 40, 60, 5, 3, 3);
        AddWeapon(GameState.AllGuns.Carbine, "卡宾枪", 6, 15, "hard", 5, "hard", 4, 40, 35, 70, 4, 3, 2);
        AddWeapon(GameState.AllGuns.MarksmanRifle, "射手步枪", 7, 3000, "soft", 1000, "soft", 3, 80, 60, 80, 8, 4, 2);
        AddWeapon(GameState.AllGuns.LightMachineGun, "轻机枪", 8, 25, "hard", 8, "hard", 4, 60, 45, 40, 5, 3, 3);
        AddWeapon(GameState.AllGuns.SniperRifle, "狙击步枪", 9, 4500, "soft", 1500, "soft", 4, 140, 80, 90, 10, 5, 1);
        AddWeapon(GameState.AllGuns.Minigun, "加特林机枪", 10, 40, "hard", 10, "hard", 3, 70, 40, 35, 6, 2, 0);
        AddWeapon(GameState.AllGuns.RocketLauncher, "火箭筒", 11, 60, "hard", 15, "hard", 3, 200, 55, 50, 20, 3, 2);
        AddWeapon(GameState.AllGuns.HeavySniper, "重型狙击枪", 12, 80, "hard", 20, "hard", 4, 180, 100, 95, 15, 5, 0);
    }

    private void AddWeapon(GameState.AllGuns gun, string gunName, int order, int price, string currency, int upgradeCost,
        string upgradeCurrency, int maxUpgrades, float damage, float range, float accuracy, float damagePerLevel,
        float rangePerLevel, float accuracyPerLevel)
    {
        // Stored under the enum name, so a second call for the same gun replaces the earlier
        // entry.
        weaponsConfiguration[gun.ToString()] = new Weapons {
            gunName = gunName, usedGameIndex = (int) gun, order = order, price = price, currency = currency,
            upgradeCost = upgradeCost, upgradeCurrency = upgradeCurrency, maxUpgrades = maxUpgrades,
            damage = damage, range = range, accuracy = accuracy,
            damagePerLevel = damagePerLevel, rangePerLevel = rangePerLevel, accuracyPerLevel = accuracyPerLevel
        };
    }

    public Weapons GetWeaponProperties(string key)
    {
        // The Hashtable gives null for a key it does not hold, so an unknown key returns null
        // instead of throwing.
        return (Weapons) weaponsConfiguration[key];
    }

    public Grenade GetGrenadeProperties(int level)
    {
        // Valid levels are 1 to 3. Level 0 or 4 falls outside the array and throws
        // IndexOutOfRangeException.
        return grenadeLevels[level - 1];
    }

    public Armor GetArmorProperties(int level)
    {
        return armorLevels[level - 1];
    }

    public int GrenadeMaxUpdates()
    {
        // Also the top level number, because levels start at 1.
        return grenadeLevels.Length;
    }

    public int ArmorMaxUpdates()
    {
        return armorLevels.Length;
    }
}
