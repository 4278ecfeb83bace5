// Stand-in for the analytics service: nothing is sent; each event is logged.
using UnityEngine;

public class AnalyticsManager
{
    private static AnalyticsManager instance;

    public static AnalyticsManager GetInstance => instance ?? (instance = new AnalyticsManager());

    public void FunnelTutorialWithStep(int step, string description) => Debug.Log("analytics: tutorial step " + step + " " + description);

    public void WeaponBuy(string weaponName) => Debug.Log("analytics: buy " + weaponName);

    public void WeaponUpgrade(string weaponName, int level) => Debug.Log("analytics: upgrade " + weaponName + " to level " + level);
}
