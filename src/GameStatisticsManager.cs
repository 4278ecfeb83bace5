/*
 * Loads the saved cash and medal totals in Awake (0 if they were never saved) and exposes the
 * component as Instance.
 */
using UnityEngine;

public class GameStatisticsManager : MonoBehaviour
{
    public static GameStatisticsManager Instance { get; private set; }

    public int totalCash;
    public int totalMedals;

    void Awake()
    {
        Instance = this;
        totalCash = PlayerPrefs.GetInt("StatstotalCash");
        totalMedals = PlayerPrefs.GetInt("StatstotalMedals");
    }
}
