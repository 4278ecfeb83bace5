/*
 * Holds game-wide settings in one lazily created shared object: the gun names used as weapon keys,
 * the chosen primary and secondary guns, and the cash and medal amounts that an ad reward grants.
 */
using UnityEngine;

public class GameState
{
    /// <summary>One name per gun; the value is the gun's usedGameIndex.</summary>
    public enum AllGuns {
        /// <summary>
        /// Pistol has value 0, so in a new GameState both primaryWeapon and secondaryWeapon start
        /// as Pistol.
        /// </summary>
        Pistol,
        Revolver,
        Shotgun,
        AssaultRifle,
        Carbine,
        SMG,
        MarksmanRifle,
        LightMachineGun,
        SniperRifle,
        Minigun,
        RocketLauncher,
        HeavySniper
    };

    public enum AdRewardType {
        low_currency_cash,
        low_currency_medals
    };

    private static GameState instance;

    public static GameState GetInstance => instance ?? (instance = new GameState());

    public AllGuns primaryWeapon;
    public AllGuns secondaryWeapon;

    public int cashRewardAmount = 500;
    public int medalsRewardAmount = 5;
}
