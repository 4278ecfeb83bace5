// Stand-in for the ad service: no ads are fetched or shown. A rewarded ad is ready unless a test
// says otherwise; showing one plays it to the end and credits the reward.
using UnityEngine;

public class AdsManagerRG : MonoBehaviour
{
    public static AdsManagerRG Instance { get; private set; }

    public bool rewardedAdReady = true;

    void Awake()
    {
        Instance = this;
    }

    public bool UnityRewardedAdAvailable(string placement) => rewardedAdReady;

    public void UnityShowRewardedAd(GameState.AdRewardType rewardType, string placement, int amount)
    {
        Debug.Log("ad: " + placement + " watched, reward " + amount + " " + rewardType);
        GameStatisticsManager statistics = GameStatisticsManager.Instance;
        if (rewardType == GameState.AdRewardType.low_currency_cash)
        {
            statistics.totalCash += amount;
            PlayerPrefs.SetInt("StatstotalCash", statistics.totalCash);
        }
        else
        {
            statistics.totalMedals += amount;
            PlayerPrefs.SetInt("StatstotalMedals", statistics.totalMedals);
        }
        PlayerPrefs.Save();
    }
}
