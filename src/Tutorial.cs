using UnityEngine;

/// <summary>
/// Sits beside ShopManagerNew and starts after it, once the scroll view is built. On a new profile
/// it starts the shop tutorial; when that closes, RunTutorial shows the next step's hint.
/// </summary>
public class Tutorial : MonoBehaviour
{
    public GameObject nextStepHint;

    void Start()
    {
        if (!isShopTutorialDone())
        {
            ShopManagerNew shopManager = GetComponent<ShopManagerNew>();
            shopManager.UpdateTutorialStateTo(ShopManagerNew.TutorialState.shop_opened);
            shopManager.ShowShopMenu();
        }
    }

    public bool isShopTutorialDone()
    {
        return PlayerPrefs.GetInt("ShopTutorial", 0) == 1;
    }

    public void RunTutorial()
    {
        nextStepHint.SetActive(true);
    }
}
