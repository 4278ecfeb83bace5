using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ShopManagerNew : MonoBehaviour
{

    /// <summary>
    /// Which kind of entry the preview area shows; Purchase and ConfirmPurchasePopup branch on it
    /// to decide what gets bought.
    /// </summary>
    public enum PreviewType {
        weapon,
        grenade,
        armor,
        none
    };

    /// <summary>
    /// The declaration order matters: UpdateTutorialStateTo indexes tutorialStateAnimators and
    /// tutorialStateArrows by each value's ordinal, numbers funnel steps from it, and treats every
    /// value before shop_closed as a tutorial step.
    /// </summary>
    public enum TutorialState {
        shop_opened,
        primary_selected,
        primary_confirmed,
        secondary_selected,
        secondary_confirmed,
        shop_closed,
        not_started
    };
    
    /// <summary>
    /// Past these base values, GetAdjustedDamage and GetAdjustedRange shrink stats to a tenth, so
    /// large values still fit on the stat bars.
    /// </summary>
    private static float maxRangeBase = 50f;
    private static float maxDamageBase = 100f;
    
    /// <summary>
    /// Each created scroll item widens the content rect's right anchor by this much, so 12 weapons
    /// plus the two extra entries at 0.1 add 1.4.
    /// </summary>
    public float itemWidth = 0.1f;
    
    //　scrollView item holder
    public GameObject shopPanelObj;
    public GameObject ScrollContent;
    public GameObject ScrollItem;
    public GameObject GScrollItem;
    public  RectTransform contentRect;
    
    /// <summary>
    /// Holds only the weapon entries, in sorted order; the grenade and armor entries are kept in
    /// selectedGrenadeItem and selectedArmorItem instead.
    /// </summary>
    public List<WeaponScrollItem> scrollItems = new List<WeaponScrollItem>();


    public Sprite grenadeImage, armorImage;
    public Sprite grenadeGlow, armorGlow;

    //weapon details
    public  WeaponProperties.Weapons[] weapons;
    
    public Image gunImage, gunGlow;
    public Text gunName;

    public Image rangeSlider, damageSlider, accuracySlider;

    public Image rangeSliderPop, damageSliderPop, accuracySliderPop;
    public Image rangeSliderPopUpgrade, damageSliderPopUpgrade, accuracySliderPopUpgrade;
    public Text rangeNumUpgrade, damageNumUpgrade, accuracyNumUpgrade;

    public GameObject statsPanel;
    
    public GameObject upgradeText, buyText;
    public GameObject buyButton;
    public Text gunPrice;
    public GameObject medalImage, cashImage;

    public GameObject gAUpgradeButton;
    public Text gAPrice;
    public GameObject gAmedalImage, gAcashImage;
    
    /// <summary>
    /// Level pips: the first N are lit for an item at level N, and the rest are hidden.
    /// </summary>
    public GameObject[] weaponLevelImages;

    public GrenadeScrollItem grenadeScrollItem, armorScrollItem;

    public Text primaryText,secondaryText;
    public Sprite selectedImage,unselectedImage;
    public Color unselectedColor = Color.gray;
    
    public Text medalLabel,cashLabel,grenadeLabel, armorLabel;

    //Purchase
    public GameObject confirmPurchase,confirmUpgrade, notEnoughMedals;
    public GameObject[] medalButtonsInPopup;
    public GameObject[] cashButtonsInPopup;

    public Image[] adButtonImages;

    //reference to current weapon
    //To know index : selectedWeaponItem.index
    public WeaponProperties.Weapons selectedWeapon;
    public WeaponScrollItem selectedWeaponItem;
    public GrenadeScrollItem selectedGrenadeItem;
    public WeaponProperties.Grenade selectedGrenade;

    public GrenadeScrollItem selectedArmorItem;
    public WeaponProperties.Armor selectedArmor;

    /// <summary>
    /// Position in the shop's combined list: 0 to scrollItems.Count - 1 are weapons,
    /// scrollItems.Count is the grenade and scrollItems.Count + 1 is the armor. NextWeapon and
    /// PreviousWeapon step through this range.
    /// </summary>
    public  int selectedWeaponIndex = -1;

    public  GameState.AllGuns primaryWeapon;
    public  GameState.AllGuns secondaryWeapon;

    public Button storeButton;

    public GameObject[] firstPreviewObjects;
    public PreviewType previewType;

    /// <summary>
    /// Bar denominators: adjusted damage fills its bar at 120 (raw damage 300), and adjusted range
    /// fills its bar at 65 (raw range 200).
    /// </summary>
    private float  maxRange = maxRangeBase + 15, maxDamage = maxDamageBase + 20;
    private Vector2 initialAnchorsMin;
    private Vector2 initialAnchorsMax;
    public GameObject upgradeParticles;

    /// <summary>
    /// Set by PurchasingWeapon, PurchasingGrenade, PurchasingArmor, UpgradingGrenade or
    /// UpgradingArmor, and spent by a later Purchase call. Both counts start at zero, so a Purchase
    /// that no check came before passes the funds test and deducts nothing.
    /// </summary>
    private int currencyRequired;
    int currencyAvailable;

    /// <summary>
    /// Set only by ConfirmGrenadeUpgrade and used for armor as well: when true, the grenade or
    /// armor flow raises its level instead of adding one more to its count. Purchase, both Vanish
    /// methods and vanishNotEnough clear it.
    /// </summary>
    private bool upgradingGrenade;
    /// <summary>
    /// Compared against the exact string "soft", which means cash; any other value means medals.
    /// </summary>
    private string currencyType = "soft";
    
    /// <summary>
    /// Starts at shop_closed, so the shop behaves normally unless another component moves it into a
    /// tutorial step.
    /// </summary>
    public TutorialState tutorialState = TutorialState.shop_closed;
    
    /// <summary>
    /// Indexed by TutorialState ordinal, so each state passed to UpdateTutorialStateTo needs a
    /// slot; null slots are skipped. populateScrollView fills the shop_opened and primary_confirmed
    /// slots itself.
    /// </summary>
    public Animator[] tutorialStateAnimators;
    public Animator[] tutorialStateArrows;
    public GameObject[] firstPreviewObjectsToShow;
    
    // Use this for initialization
    void Awake()
    {
    }
    
    /// <summary>
    /// Loads the equipped guns and the weapon table, sorts it, then builds the scroll list;
    /// ResetMenu comes after populateScrollView because it reads scrollItems and the ScrollContent
    /// children.
    /// </summary>
    void Start()
    {
        // Both keys default to 0, so with nothing saved the primary and secondary start as the
        // AllGuns value with ordinal 0.
        GameState.GetInstance.primaryWeapon = (GameState.AllGuns)
            PlayerPrefs.GetInt("primaryWeaponGun", 0);
        GameState.GetInstance.secondaryWeapon = (GameState.AllGuns)
            PlayerPrefs.GetInt("secWeaponGun", 0);
        
        // The rest of the class reads GameState directly instead of these fields.
        primaryWeapon = GameState.GetInstance.primaryWeapon;
        secondaryWeapon = GameState.GetInstance.secondaryWeapon;

        // The array has twelve slots, so the loop below expects the configuration to hold exactly
        // twelve entries: more would index past the end, and fewer would leave null slots that the
        // sort and the scroll-list code read.
        weapons = new WeaponProperties.Weapons[12];

        int i = 0;

        // The order in which configuration entries come out is not relied on; SortWeaponsArray
        // reorders the array by each weapon's order value afterwards.
        foreach (DictionaryEntry weaponToLoad in WeaponProperties.GetInstance.weaponsConfiguration)
        {
            weapons[i] =
                WeaponProperties.GetInstance.GetWeaponProperties(weaponToLoad.Key as string);
            // Sprites are loaded by the weapon's usedGameIndex, for example "Guns/3" and
            // "Guns/Glow/3_glow" for index 3.
            weapons[i].gunImage = Resources.Load<Sprite>("Guns/" + weapons[i].usedGameIndex);
            weapons[i].gunGlow = Resources.Load<Sprite>("Guns/Glow/" + weapons[i].usedGameIndex + "_glow");

            i++;
        }

        SortWeaponsArray();
        
        populateScrollView(weapons.Length);
        ResetMenu();
        StopUpgradeAnimation();
    }
    
    /// <summary>
    /// Runs every frame so the currency, grenade and armor counters pick up changes made by
    /// purchases and rewarded ads without an explicit refresh; both PlayerPrefs counters read 0
    /// when unset.
    /// </summary>
    void Update()
    {

            medalLabel.text      = GameStatisticsManager.Instance.totalMedals.ToString();
            cashLabel.text       = GameStatisticsManager.Instance.totalCash.ToString();
            grenadeLabel.text    = PlayerPrefs.GetInt("Grenades").ToString();
            armorLabel.text      = PlayerPrefs.GetInt("HasArmor").ToString();
    }

    
    /// <summary>
    /// Reopens the panel, rereads ownership and selection from PlayerPrefs and GameState, and
    /// previews the first weapon; scrollItems must not be empty.
    /// </summary>
    public void ShowShopMenu()
    {
        shopPanelObj.SetActive(true);
        ResetMenu();
        RefreshScroller();
        PreviewScrollItem(scrollItems[0]);
    }
    
    
    /// <summary>
    /// The panel closes only once the tutorial is finished. From secondary_confirmed it first moves
    /// to shop_closed, which also starts the Tutorial component's RunTutorial; in any earlier
    /// tutorial step the call does nothing.
    /// </summary>
    public void HideShopMenu()
    {
        if (tutorialState == TutorialState.secondary_confirmed) {
            UpdateTutorialStateTo(TutorialState.shop_closed);
        }
        
        if (tutorialState == TutorialState.shop_closed) {
            shopPanelObj.SetActive( false );
        }
    }
    
    /// <summary>
    /// Returns the preview to the first weapon. On the first load with default weapons enabled, it
    /// also buys and equips the first two weapons.
    /// </summary>
    public void ResetMenu()
    {
        // During the shop_opened step the preview details stay hidden, and PreviewSelected shows
        // them again once the player taps the first weapon.
        if (tutorialState == TutorialState.shop_opened)
        {
            DisableFirstPreviewObjects();
        }
        else
        {
            EnableFirstPreviewObjects();
        }
        
        // Taken from the second child of ScrollContent, which populateScrollView fills in sorted
        // weapon order, so this is the second weapon.
        WeaponScrollItem secondWeapon = ScrollContent.transform.GetChild(1).GetComponent<WeaponScrollItem>();
        selectedWeaponItem      = scrollItems[0];
        selectedWeaponIndex     = 0;
        PreviewUpdated();

        

        // FirstLoadTest makes the gifting run once. When this runs from Start, no Purchasing*
        // check has run yet, so both Purchase calls pass with zero required and zero available and
        // take no currency.
        if (PlayerPrefs.GetInt("DefaultWeaponsEnabled", 0) == 1)
        {
            if (PlayerPrefs.GetInt("FirstLoadTest", 0) == 0)
            {
                // Each Purchase marks the weapon bought, sets its level to 1 and, in shop_closed,
                // equips it as primary; SelectPrimary or SelectSecondary then assigns the slot.
                Purchase();
                SelectPrimary();
                
                PreviewScrollItem(secondWeapon);
                Purchase();
                SelectSecondary();
                PlayerPrefs.SetInt("FirstLoadTest", 1);
            }
        }
    }

    /// <summary>
    /// Click handler for the weapon buttons; it finds the tapped item through the EventSystem's
    /// current selection.
    /// </summary>
    public void PreviewSelected()
    {
        WeaponScrollItem itemToPreview = EventSystem.current.currentSelectedGameObject.GetComponent<WeaponScrollItem>();
        // While the tutorial runs, only the item the current step asks for is accepted: index 0 at
        // shop_opened and index 1 at primary_confirmed. Taps in the other tutorial steps are
        // ignored.
        if (tutorialState == TutorialState.shop_opened)
        {
            if (itemToPreview.index == 0)
            {
                PreviewScrollItem(itemToPreview);
                UpdateTutorialStateTo(TutorialState.primary_selected);
                EnableFirstPreviewObjects();
            }
        }
        else if (tutorialState == TutorialState.primary_confirmed)
        {
            if (itemToPreview.index == 1)
            {
                PreviewScrollItem(itemToPreview);
                UpdateTutorialStateTo(TutorialState.secondary_selected);
            }
        }
        else if (tutorialState == TutorialState.shop_closed)
        {
            PreviewScrollItem(itemToPreview);
        }
    }

    /// <summary>
    /// Reshows whichever weapon selectedWeaponItem points at; Purchase, SelectPrimary and
    /// SelectSecondary call it after changing ownership or slots.
    /// </summary>
    public void PreviewUpdated()
    {
        PreviewScrollItem(selectedWeaponItem);
    }
    
    /// <summary>
    /// Fills the preview area from the weapon at item.index, chooses buy, upgrade or no button from
    /// the saved purchase flag and level, and records the item as the current selection for
    /// Purchase and the Select methods.
    /// </summary>
    public void PreviewScrollItem(WeaponScrollItem item)
    {
        previewType = PreviewType.weapon;
        
        gAUpgradeButton.SetActive( false );
        
        int index = item.index;


        //Buy side
        gunImage.sprite = weapons[index].gunImage;
        gunGlow.sprite = weapons[index].gunGlow;
        gunName.text = weapons[index].gunName;
        gunPrice.text = weapons[index].price.ToString();

        //Upgrade side
        gAPrice.text = weapons[index].upgradeCost.ToString();

        
        
        bool hasPurchased = false;
        // Once the weapon is owned, the price field shows the upgrade cost instead of the purchase
        // price.
        if (PlayerPrefs.GetInt("WeaponPurchased" + item.key, 0) == 1)
        {
            hasPurchased = true;
            gunPrice.text = weapons[index].upgradeCost.ToString();
        }
        
        // Buying sets the level to 1 and each upgrade adds 1, so with maxUpgrades 3 the upgrade
        // button stays while the level is 1, 2 or 3 and disappears at 4. With level 2, only pips 0
        // and 1 are lit.
        int weaponLevel = PlayerPrefs.GetInt("WeaponLevel"+item.key, 0);
        for (int i = 0; i < weaponLevelImages.Length; i++)

            if (hasPurchased && i<weaponLevel)
            {
                weaponLevelImages[i].SetActive(true);
            }
            else
            {
                weaponLevelImages[i].SetActive(false);
            }


        //Showing buy or upgrade button if there are any upgrades remaining
        if (hasPurchased == false)
        {
            // Not yet owned: the primary/secondary buttons are hidden, since only owned weapons
            // can be equipped.
            primaryText.transform.parent.gameObject.SetActive(false);
            secondaryText.transform.parent.gameObject.SetActive(false);
            
            buyButton.SetActive(true);

            //Texts
            upgradeText.SetActive(false);
            buyText.SetActive(true);

        }
        else if (hasPurchased == true && weaponLevel <= weapons[index].maxUpgrades)
        {
            primaryText.transform.parent.gameObject.SetActive(true);
            secondaryText.transform.parent.gameObject.SetActive(true);
            
            buyButton.SetActive(true);

            //Texts
            upgradeText.SetActive(true);
            buyText.SetActive(false);
        }
        else
        {
            primaryText.transform.parent.gameObject.SetActive(true);
            secondaryText.transform.parent.gameObject.SetActive(true);
            
            buyButton.SetActive(false);

            //Texts
            buyText.SetActive(false);
            upgradeText.SetActive(false);
        }
        

        //Switching currency used to buy
        if (weapons[index].currency == "soft")
        {
            // Only the exact string "soft" selects the cash icon; every other currency value shows
            // the medal icon.
            cashImage.SetActive(true);
            medalImage.SetActive(false);
        }
        else
        {
            cashImage.SetActive(false);
            medalImage.SetActive(true);
        }
        
        selectedWeapon = weapons[index];
        selectedWeaponItem = item;
        // IndexOf gives the item's position in the sorted weapon list, which is the same numbering
        // NextWeapon and PreviousWeapon step through.
        selectedWeaponIndex = scrollItems.IndexOf(item);
        
        //Update selection colors
        if (item.weapon.usedGameIndex == (int) GameState.GetInstance.primaryWeapon)
        {
            // Matching is by usedGameIndex against the GameState enum ordinal; if the weapon is
            // the primary, the primary button is highlighted and the secondary branch is not
            // tested.
            primaryText.color = Color.white;
            primaryText.transform.parent.GetComponent<Image>().sprite = selectedImage;

            secondaryText.color = unselectedColor;
            secondaryText.transform.parent.GetComponent<Image>().sprite = unselectedImage;
        }
        else if (item.weapon.usedGameIndex == (int) GameState.GetInstance.secondaryWeapon)
        {
            primaryText.color = unselectedColor;
            primaryText.transform.parent.GetComponent<Image>().sprite = unselectedImage;

            secondaryText.color = Color.white;
            secondaryText.transform.parent.GetComponent<Image>().sprite = selectedImage;
        }
        else
        {
            primaryText.color = unselectedColor;
            primaryText.transform.parent.GetComponent<Image>().sprite = unselectedImage;

            secondaryText.color = unselectedColor;
            secondaryText.transform.parent.GetComponent<Image>().sprite = unselectedImage;
        }

        // The stats must be recalculated before they are read below. For example, damage 150
        // becomes 100 + 50/10 = 105, filling 105/120 = 0.875 of the bar, and range 80 becomes 50 +
        // 30/10 = 53, filling about 0.82.
        item.CalculateStats();
        
        damageSlider.fillAmount         = GetAdjustedDamage(item.damage) / maxDamage;
        rangeSlider.fillAmount          = GetAdjustedRange(item.range) / maxRange;
        accuracySlider.fillAmount       = item.accuracy / 100f;

        statsPanel.SetActive(true);
    }
    
    /// <summary>
    /// Shows the grenade entry at list position scrollItems.Count, with its level pips and the
    /// separate upgrade button. The weapon stat panel is hidden because grenades have no range,
    /// damage or accuracy bars.
    /// </summary>
    public void PreviewSelectedGrenade()
    {
        previewType = PreviewType.grenade;
        selectedWeaponIndex = scrollItems.Count;

        gunImage.sprite = grenadeImage;
        gunGlow.sprite = grenadeGlow;
        gunName.text = "手雷";
        gunPrice.text = selectedGrenade.price.ToString();
        gAPrice.text = selectedGrenade.upgradeCost.ToString();

        // The grenade level defaults to 1, and selectedGrenade is reloaded from it, so the
        // grenade's properties depend on its current level.
        int grenadeLevel = PlayerPrefs.GetInt("GrenadeLevel", 1);
        selectedGrenade = WeaponProperties.GetInstance.GetGrenadeProperties(grenadeLevel);
        
        for (int i = 0; i < weaponLevelImages.Length; i++)
            if (i<grenadeLevel)
            {
                weaponLevelImages[i].SetActive(true);
            }
            else
            {
                weaponLevelImages[i].SetActive(false);
            }
        
        primaryText.transform.parent.gameObject.SetActive(false);
        secondaryText.transform.parent.gameObject.SetActive(false);
        buyText.transform.parent.gameObject.SetActive(true);
        
        upgradeText.SetActive(false);
        buyText.SetActive(true);
        // The upgrade button appears only while the level is below the configured maximum, the
        // same test UpgradingGrenade and Purchase use.
        if (grenadeLevel < WeaponProperties.GetInstance.GrenadeMaxUpdates())
        {
            gAUpgradeButton.SetActive(true);
        }
        else
        {
            gAUpgradeButton.SetActive(false);
        }
        
        if (selectedGrenade.currency == "soft")
        {
            cashImage.SetActive(true);
            medalImage.SetActive(false);
        }
        else
        {
            cashImage.SetActive(false);
            medalImage.SetActive(true);
        }
        
        // The upgrade button's own currency icon follows upgradeCurrency, which can differ from
        // the currency used for buying.
        if (selectedGrenade.upgradeCurrency == "soft")
        {
            gAcashImage.SetActive(true);
            gAmedalImage.SetActive(false);
        }
        else
        {
            gAcashImage.SetActive(false);
            gAmedalImage.SetActive(true);
        }
        
        statsPanel.SetActive(false);
    }
    
    /// <summary>
    /// Mirrors PreviewSelectedGrenade for the armor entry, which sits at list position
    /// scrollItems.Count + 1 and has its level saved under ArmorLevel.
    /// </summary>
    public void PreviewSelectedArmor()
    {
        previewType = PreviewType.armor;
        
        selectedWeaponIndex = scrollItems.Count + 1;
        
        gunImage.sprite = armorImage;
        gunGlow.sprite = armorGlow;
        gunName.text = "防弹衣";
        gunPrice.text = selectedArmor.price.ToString();
        gAPrice.text = selectedArmor.upgradeCost.ToString();

        int armorLevel = PlayerPrefs.GetInt("ArmorLevel", 1);
        Debug.Log("ARMORLEVEL:" + armorLevel);
        selectedArmor = WeaponProperties.GetInstance.GetArmorProperties(armorLevel);

        for (int i = 0; i < weaponLevelImages.Length; i++)
            if (i<armorLevel)
            {
                weaponLevelImages[i].SetActive(true);
            }
            else
            {
                weaponLevelImages[i].SetActive(false);
            }
        
        primaryText.transform.parent.gameObject.SetActive(false);
        secondaryText.transform.parent.gameObject.SetActive(false);
        buyText.transform.parent.gameObject.SetActive(true);
        
        upgradeText.SetActive(false);
        buyText.SetActive(true);
        if (armorLevel < WeaponProperties.GetInstance.ArmorMaxUpdates())
        {
            gAUpgradeButton.SetActive(true);
        }
        else
        {
            gAUpgradeButton.SetActive(false);
        }
        
        if (selectedArmor.currency == "soft")
        {
            cashImage.SetActive(true);
            medalImage.SetActive(false);
        }
        else
        {
            cashImage.SetActive(false);
            medalImage.SetActive(true);
        }
        
        if (selectedArmor.upgradeCurrency == "soft")
        {
            gAcashImage.SetActive(true);
            gAmedalImage.SetActive(false);
        }
        else
        {
            gAcashImage.SetActive(false);
            gAmedalImage.SetActive(true);
        }
        
        statsPanel.SetActive(false);
    }
    
    /// <summary>
    /// Moves the preview one entry to the right through weapons, then the grenade, then the armor;
    /// it does nothing on the armor or while the tutorial runs.
    /// </summary>
    public void NextWeapon()
    {
        if (tutorialState == TutorialState.shop_closed)
        {
            bool weaponSnapped = false;

            //Currently on a weapon
            if (selectedWeaponIndex < scrollItems.Count - 1)
            {
                // This also covers the step from the first weapon to the second, because index 0
                // is below Count - 1 whenever there are at least two weapons.
                PreviewScrollItem(scrollItems[selectedWeaponIndex + 1]);
                weaponSnapped = true;
            }

            //Currently on last weapon
            else if (selectedWeaponIndex == scrollItems.Count - 1)
            {
                PreviewSelectedGrenade();
                weaponSnapped = true;
            }

            //Currently on grenade
            else if (selectedWeaponIndex == scrollItems.Count)
            {
                PreviewSelectedArmor();
                weaponSnapped = true;
            }

            if (weaponSnapped)
            {
                // Scrolling happens only when the new selection is a weapon other than the first;
                // the first weapon, the grenade and the armor keep the current scroll position.
                if (selectedWeaponIndex > 0 && selectedWeaponIndex < scrollItems.Count)
                    ScrollToIndex(selectedWeaponIndex);
            }
        }
    }

    /// <summary>
    /// Moves one entry to the left. From the grenade (index Count) the first branch moves to the
    /// last weapon, from the armor it moves to the grenade, and on the first weapon nothing
    /// happens.
    /// </summary>
    public void PreviousWeapon() {
        if (tutorialState == TutorialState.shop_closed)
        {
            bool weaponSnapped = false;

            //Currently on a weapon
            if (selectedWeaponIndex > 0 && selectedWeaponIndex < scrollItems.Count + 1)
            {
                PreviewScrollItem(scrollItems[selectedWeaponIndex - 1]);
                weaponSnapped = true;
            }

            //Currently on grenade
            else if (selectedWeaponIndex == scrollItems.Count + 1)
            {
                PreviewSelectedGrenade();
                weaponSnapped = true;
            }

            if (weaponSnapped)
            {
                if (selectedWeaponIndex > 0 && selectedWeaponIndex < scrollItems.Count)
                    ScrollToIndex(selectedWeaponIndex);
            }
        }
    }

    /// <summary>
    /// Moves the content rect left so the weapon at index comes into view, by shifting both offsets
    /// from the values saved in populateScrollView. With item width 200, spacing 20 and index 3,
    /// the shift is 200*2 + 20*1 = 420; at index 1 it is -20, a shift right by one spacing.
    /// </summary>
    public void ScrollToIndex(int index)
    {
        float size = scrollItems[index].gameObject.GetComponent<RectTransform>().sizeDelta.x;

        float spacing = contentRect.GetComponent<HorizontalLayoutGroup>().spacing;

        float diff = size * (index-1) + spacing * (index-2);

        Vector2 newPos = new Vector2(initialAnchorsMin.x - diff, initialAnchorsMin.y);
        contentRect.offsetMin = newPos;

        newPos = new Vector2(initialAnchorsMax.x - diff, initialAnchorsMax.y);

        contentRect.offsetMax = newPos;
        
        
    }

    /// <summary>
    /// The popup closes and GUIManager's GunBuy runs only in shop_closed and the two confirmed
    /// tutorial steps. The upgrade flag is cleared in every state.
    /// </summary>
    public void VanishConfirmPurchase()
    {
        if (tutorialState == TutorialState.shop_closed || 
            tutorialState == TutorialState.primary_confirmed || 
            tutorialState == TutorialState.secondary_confirmed)
        {
            GUIManager.Instance.GunBuy();
            confirmPurchase.SetActive(false);
        }

        upgradingGrenade = false;
    }
    
    public void VanishConfirmUpgrade()
    {
        if (tutorialState == TutorialState.shop_closed || 
            tutorialState == TutorialState.primary_confirmed || 
            tutorialState == TutorialState.secondary_confirmed)
        {
            GUIManager.Instance.GunUpgrade();
            confirmUpgrade.SetActive(false);
        }

        upgradingGrenade = false;
        
    }


    public void Purchase()
    {
        // The manager's totals are reloaded from PlayerPrefs first, so the deduction below is made
        // from the saved value.
        GameStatisticsManager.Instance.totalCash = PlayerPrefs.GetInt("StatstotalCash");
        GameStatisticsManager.Instance.totalMedals   = PlayerPrefs.GetInt("StatstotalMedals");

        if (currencyAvailable >= currencyRequired)
        {
            if (currencyType == "soft")
            {
                PlayerPrefs.SetInt("StatstotalCash", GameStatisticsManager.Instance.totalCash - currencyRequired);
                PlayerPrefs.Save();
                GameStatisticsManager.Instance.totalCash = PlayerPrefs.GetInt("StatstotalCash");
            }
            else
            {
                PlayerPrefs.SetInt("StatstotalMedals", GameStatisticsManager.Instance.totalMedals - currencyRequired);
                PlayerPrefs.Save();
                GameStatisticsManager.Instance.totalMedals = PlayerPrefs.GetInt("StatstotalMedals");
            }

            StartUpgradeAnimation();

            // upgradingGrenade is read here, before the Vanish calls further down clear it;
            // reversing that order would turn every grenade or armor upgrade into a plain buy.
            if (previewType == PreviewType.grenade)
            {
                // At the maximum level the currency has already been deducted above, but the level
                // stays the same.
                if (upgradingGrenade)
                {
                    if (PlayerPrefs.GetInt("GrenadeLevel", 1) < WeaponProperties.GetInstance.GrenadeMaxUpdates())
                    {
                        int grenadeLevel = PlayerPrefs.GetInt("GrenadeLevel", 1) + 1;
                        PlayerPrefs.SetInt("GrenadeLevel", grenadeLevel);

                        AnalyticsManager.GetInstance.WeaponUpgrade("Grenade", grenadeLevel);
                    }
                }
                else
                {
                    // A plain buy adds one grenade to the saved count shown by the Update label.
                    PlayerPrefs.SetInt("Grenades", PlayerPrefs.GetInt("Grenades") + 1);
                    AnalyticsManager.GetInstance.WeaponBuy("Grenade");
                }
            }
            else if (previewType == PreviewType.armor) 
            {
                if (upgradingGrenade)
                {
                    if (PlayerPrefs.GetInt("ArmorLevel", 1) < WeaponProperties.GetInstance.ArmorMaxUpdates())
                    {
                        int armorLevel = PlayerPrefs.GetInt("ArmorLevel", 1) + 1;
                        Debug.Log("ARMORLEVELNEW:" + armorLevel);
                        PlayerPrefs.SetInt("ArmorLevel", armorLevel);
                        
                        AnalyticsManager.GetInstance.WeaponUpgrade("Armor", armorLevel);
                    }
                }
                else
                {
                    PlayerPrefs.SetInt("HasArmor", PlayerPrefs.GetInt("HasArmor") + 1);
                    AnalyticsManager.GetInstance.WeaponBuy("Armor");
                }  
            }
            else
            {
                // A weapon's first purchase and each later upgrade both add 1 to WeaponLevel
                // below, so a newly bought weapon ends at level 1.
                if (PlayerPrefs.GetInt("WeaponPurchased" + selectedWeaponItem.key, 0) == 0)
                {
                    PlayerPrefs.SetInt("WeaponPurchased" + selectedWeaponItem.key, 1);
                    AnalyticsManager.GetInstance.WeaponBuy(selectedWeaponItem.weapon.gunName);
                }
                else
                {
                    AnalyticsManager.GetInstance.WeaponUpgrade(selectedWeaponItem.weapon.gunName, PlayerPrefs.GetInt("WeaponLevel" + selectedWeaponItem.key, 0) + 1);
                }

                PlayerPrefs.SetInt("WeaponLevel" + selectedWeaponItem.key,
                    PlayerPrefs.GetInt("WeaponLevel" + selectedWeaponItem.key, 0) + 1);
                PlayerPrefs.Save();
            }

            PlayerPrefs.Save();

            // Whichever popup is open decides which Vanish method runs: the buy popup or otherwise
            // the upgrade popup.
            if (confirmPurchase.activeSelf)
            {
                VanishConfirmPurchase();
            }
            else
            {
                VanishConfirmUpgrade();
            }
            
            // The state changes before SelectPrimary and SelectSecondary because both return early
            // unless the state is the matching confirmed step or shop_closed. When SelectSecondary
            // equips, its EquipPrimarySecondary call already moves to shop_closed and starts
            // RunTutorial, so the later shop_closed call repeats the shop_closed handling without
            // starting RunTutorial again.
            if (tutorialState == TutorialState.primary_selected)
            {
                UpdateTutorialStateTo(TutorialState.primary_confirmed);
                SelectPrimary();
            }
            else if (tutorialState == TutorialState.secondary_selected)
            {
                UpdateTutorialStateTo(TutorialState.secondary_confirmed);
                SelectSecondary();
                UpdateTutorialStateTo(TutorialState.shop_closed);
            }
            else if (tutorialState == TutorialState.shop_closed && previewType == PreviewType.weapon)
            {
                // Outside the tutorial, every successful weapon buy or upgrade also equips that
                // weapon as primary.
                SelectPrimary();
            }
        }
        
        // The refresh and re-preview run even when the funds check failed, so the display always
        // matches PlayerPrefs afterwards.
        RefreshScroller();
        if (previewType == PreviewType.weapon)
        {
            PreviewUpdated();
        }
        else if (previewType == PreviewType.grenade)
        {
            PreviewSelectedGrenade();
        }
        else if (previewType == PreviewType.armor)
        {
            PreviewSelectedArmor();
        }
        
        upgradingGrenade = false;
    }
    
    //particles
    public void StartUpgradeAnimation()
    {
        // Only the glow is turned on here; StopUpgradeAnimation, called from Start, hides both the
        // glow and the particles.
        gunGlow.gameObject.SetActive(true);
    }

    public void StopUpgradeAnimation()
    {
        gunGlow.gameObject.SetActive(false);
        upgradeParticles.SetActive(false);
    }

    /// <summary>
    /// Closes the not-enough-currency popup and drops any pending grenade or armor upgrade.
    /// </summary>
    public void vanishNotEnough()
    {
        notEnoughMedals.SetActive(false);
        upgradingGrenade = false;
    }

    /// <summary>
    /// During the tutorial's selected steps the weapon is bought at once with no confirmation
    /// popup. In shop_closed, the affordability check picks the buy popup, the upgrade popup or the
    /// not-enough popup. Every other tutorial state does nothing.
    /// </summary>
    public void ConfirmPurchasePopup()
    {
        if (tutorialState == TutorialState.primary_selected)
        {
            PurchasingWeapon();
            Purchase();
        }
        else if (tutorialState == TutorialState.secondary_selected)
        {
            PurchasingWeapon();
            Purchase();
        }
        else if (tutorialState == TutorialState.shop_closed) {
            
            bool enoughCurrencyAvailable = false;
            bool showingUpgradePopup     = false;


            if (previewType == PreviewType.weapon)
            {
                enoughCurrencyAvailable = PurchasingWeapon();

                // An already owned weapon means this confirmation is an upgrade, so the upgrade
                // popup with before and after stat bars is shown.
                if(PlayerPrefs.GetInt("WeaponPurchased" + selectedWeaponItem.key, 0) != 0)
                {
                    showingUpgradePopup = true;
                }
            }
            else if (previewType == PreviewType.grenade)
            {
                enoughCurrencyAvailable = upgradingGrenade ? UpgradingGrenade() : PurchasingGrenade();
            }
            else if (previewType == PreviewType.armor)
            {
                enoughCurrencyAvailable = upgradingGrenade ? UpgradingArmor() : PurchasingArmor();
            }

            if (enoughCurrencyAvailable == true)
            {
                if (showingUpgradePopup)
                {
                    confirmUpgrade.SetActive(true);
                    SetUpgradeSliderValues();
                }
                else
                {
                    confirmPurchase.SetActive(true);
                }
                
                CheckAndSetAdButtonState();
            }
            else
            {
                notEnoughMedals.gameObject.SetActive(true);
                CheckAndSetAdButtonState();
            }
        }
   }

    /// <summary>
    /// Fills the upgrade popup: the current bars are copied from the preview, the next-level bars
    /// use the same scaling as PreviewScrollItem, and each gain is rounded up, so going from 40 to
    /// 42.3 damage shows 3.
    /// </summary>
    private void SetUpgradeSliderValues()
    {
        accuracySliderPop.fillAmount  = accuracySlider.fillAmount;
        damageSliderPop.fillAmount  = damageSlider.fillAmount;
        rangeSliderPop.fillAmount  = rangeSlider.fillAmount;

        damageSliderPopUpgrade.fillAmount = GetAdjustedDamage(selectedWeaponItem.CalculateNextLevelDamage()) / maxDamage;
        rangeSliderPopUpgrade.fillAmount  = GetAdjustedRange(selectedWeaponItem.CalculateNextLevelRange()) / maxRange;
        accuracySliderPopUpgrade.fillAmount  = selectedWeaponItem.CalculateNextLevelAccuracy() / 100f;

        rangeNumUpgrade.text = Mathf.CeilToInt(selectedWeaponItem.CalculateNextLevelRange() - selectedWeaponItem.range)
            .ToString();
        damageNumUpgrade.text = Mathf.CeilToInt(selectedWeaponItem.CalculateNextLevelDamage() - selectedWeaponItem.damage)
            .ToString();

        float nextAccuracy = selectedWeaponItem.CalculateNextLevelAccuracy() - selectedWeaponItem.accuracy;

        accuracyNumUpgrade.text   = Mathf.CeilToInt(nextAccuracy).ToString();
        // An accuracy gain that rounds up to 0, such as 0 or -0.4, is shown as a blank instead of
        // "0".
        if (accuracyNumUpgrade.text == "0")
        {
            accuracyNumUpgrade.text = String.Empty;
        }
    }

    /// <summary>
    /// Grays out the watch-ad buttons unless a "rewardedVideo" ad is ready and the tutorial is
    /// over, and shows only the reward buttons for the currency the pending purchase needs,
    /// labelled with GameState's reward amount.
    /// </summary>
    private void CheckAndSetAdButtonState()
    {
        if (AdsManagerRG.Instance.UnityRewardedAdAvailable("rewardedVideo") && tutorialState == TutorialState.shop_closed){

            foreach (var image in adButtonImages) {
                image.color = new Color(1, 1, 1, 1);
            }
        }

        else {
            foreach (var image in adButtonImages) {
                image.color = new Color(0.5f, 0.5f, 0.5f, 0.5f);
            }
        }

        if (currencyType == "soft")
        {
            foreach (var button in cashButtonsInPopup)
            {
                button.SetActive(true);
                button.GetComponentInChildren<Text>().text = GameState.GetInstance.cashRewardAmount+"";
            }
            foreach (var button in medalButtonsInPopup)
            {
                button.SetActive(false);
            }
        }
        else
        {
            foreach (var button in cashButtonsInPopup)
            {
                button.SetActive(false);
            }
            foreach (var button in medalButtonsInPopup)
            {
                button.SetActive(true);
                button.GetComponentInChildren<Text>().text = GameState.GetInstance.medalsRewardAmount+"";
            }
        }
    }

    /// <summary>
    /// Requests a rewarded ad in the currency the failed purchase needed, then closes all three
    /// popups and clears the pending upgrade flag.
    /// </summary>
    public void ShowRewardedAdIfAvailable()
    {
        
        if (AdsManagerRG.Instance.UnityRewardedAdAvailable("rewardedVideo") && tutorialState == TutorialState.shop_closed)
        {
            if (currencyType == "soft")
            {
                AdsManagerRG.Instance.UnityShowRewardedAd(GameState.AdRewardType.low_currency_cash, "rewardedVideo", GameState.GetInstance.cashRewardAmount);
            }
            else
            {
                AdsManagerRG.Instance.UnityShowRewardedAd(GameState.AdRewardType.low_currency_medals, "rewardedVideo", GameState.GetInstance.medalsRewardAmount);
            }

            VanishConfirmPurchase();
            VanishConfirmUpgrade();
            vanishNotEnough();
        }
    }

    /// <summary>
    /// Upgrade-button handler for both the grenade and the armor; the flag makes
    /// ConfirmPurchasePopup check the upgrade cost instead of the purchase price.
    /// </summary>
    public void ConfirmGrenadeUpgrade()
    {
        upgradingGrenade = true;
        ConfirmPurchasePopup();
    }

    /// <summary>
    /// Sets the shared currency fields for the selected weapon: the price if it is not owned, the
    /// upgrade cost if it can still be upgraded. At the maximum level the fields keep their values
    /// from the previous check.
    /// </summary>
    private bool PurchasingWeapon()
    {
        // currencyAvailable is read from whichever currency this weapon is bought with, so a price
        // in medals is compared against the medal total.
        if (PlayerPrefs.GetInt("WeaponPurchased" + selectedWeaponItem.key, 0) == 0)
        {
            if (selectedWeapon.currency == "soft")
            {
                currencyAvailable = GameStatisticsManager.Instance.totalCash;
            }
            else
            {
                currencyAvailable = GameStatisticsManager.Instance.totalMedals;
            }
                
            currencyRequired = selectedWeapon.price;
            currencyType     = selectedWeapon.currency;
        }
        else if (PlayerPrefs.GetInt("WeaponLevel" + selectedWeaponItem.key, 0) <= selectedWeapon.maxUpgrades)
        {
            if (selectedWeapon.upgradeCurrency == "soft")
            {
                currencyAvailable = GameStatisticsManager.Instance.totalCash;
            }
            else
            {
                currencyAvailable = GameStatisticsManager.Instance.totalMedals;
            }

            currencyRequired = selectedWeapon.upgradeCost;
            currencyType    = selectedWeapon.upgradeCurrency;
        }

        return  currencyAvailable >= currencyRequired;
    }

    /// <summary>
    /// Grenade purchases always use the buy price and currency; there is no level limit on buying
    /// more grenades.
    /// </summary>
    private bool PurchasingGrenade()
    {
        if (selectedGrenade.currency == "soft")
        {
            currencyAvailable = GameStatisticsManager.Instance.totalCash;
        }
        else
        {
            currencyAvailable = GameStatisticsManager.Instance.totalMedals;
        }
        
        currencyRequired = selectedGrenade.price;
        currencyType     = selectedGrenade.currency;

        return currencyAvailable >= currencyRequired;
    }
    
    /// <summary>
    /// Same as PurchasingGrenade but for the armor entry, using its buy price and currency.
    /// </summary>
    private bool PurchasingArmor()
    {
        if (selectedArmor.currency == "soft")
        {
            currencyAvailable = GameStatisticsManager.Instance.totalCash;
        }
        else
        {
            currencyAvailable = GameStatisticsManager.Instance.totalMedals;
        }

        currencyRequired = selectedArmor.price;
        currencyType     = selectedArmor.currency;

        return currencyAvailable >= currencyRequired;
    }
    
    
    /// <summary>
    /// Fills the currency fields with the upgrade cost only while the grenade is below its maximum
    /// level; at the maximum the fields keep their previous values, and the result compares those.
    /// </summary>
    private bool UpgradingGrenade()
    {
        if (PlayerPrefs.GetInt("GrenadeLevel", 1) < WeaponProperties.GetInstance.GrenadeMaxUpdates())
        {
            if (selectedGrenade.upgradeCurrency == "soft")
            {
                currencyAvailable = GameStatisticsManager.Instance.totalCash;
            }
            else
            {
                currencyAvailable = GameStatisticsManager.Instance.totalMedals;
            }

            currencyRequired = selectedGrenade.upgradeCost;
            currencyType    = selectedGrenade.upgradeCurrency;
        }

        return currencyAvailable >= currencyRequired;
    }

    /// <summary>
    /// Armor counterpart of UpgradingGrenade, limited by ArmorMaxUpdates.
    /// </summary>
    private bool UpgradingArmor()
    {
        if (PlayerPrefs.GetInt("ArmorLevel", 1) < WeaponProperties.GetInstance.ArmorMaxUpdates())
        {
            if (selectedArmor.upgradeCurrency == "soft")
            {
                currencyAvailable = GameStatisticsManager.Instance.totalCash;
            }
            else
            {
                currencyAvailable = GameStatisticsManager.Instance.totalMedals;
            }

            currencyRequired = selectedArmor.upgradeCost;
            currencyType     = selectedArmor.upgradeCurrency;
        }

        return currencyAvailable >= currencyRequired;
    }


    /// <summary>
    /// Saves the current GameState slots under the same keys Start reads, so the loadout survives
    /// restarts.
    /// </summary>
    public void EquipPrimarySecondary()
    {
        PlayerPrefs.SetInt("primaryWeaponGun", (int)GameState.GetInstance.primaryWeapon);
        PlayerPrefs.SetInt("secWeaponGun", (int)GameState.GetInstance.secondaryWeapon);

        if (tutorialState == TutorialState.secondary_confirmed)
        {
            UpdateTutorialStateTo(TutorialState.shop_closed);
        }
    }

    /// <summary>
    /// Equips the selected weapon as primary if it is owned; if it is currently the secondary, the
    /// two slots swap instead. It then refreshes the list markers and the preview.
    /// </summary>
    public void SelectPrimary()
    {
        if (tutorialState != TutorialState.primary_confirmed && tutorialState != TutorialState.shop_closed) {
            return;
        }

        bool hasPurchased = false;

        // The ownership key is built from the AllGuns enum name of usedGameIndex, the same key
        // form populateScrollView and RefreshScroller read.
        if(PlayerPrefs.GetInt("WeaponPurchased"+ (GameState.AllGuns) selectedWeaponItem.weapon.usedGameIndex, 0)==1)
        {
            hasPurchased = true;
        }


        if (hasPurchased)
        {
            if (GameState.GetInstance.secondaryWeapon != (GameState.AllGuns) selectedWeaponItem.weapon.usedGameIndex)
            {
                GameState.GetInstance.primaryWeapon = (GameState.AllGuns) selectedWeaponItem.weapon.usedGameIndex;
            }
            else
            {
                //If current gun selected as primary weapon has its respective secondary select as preview, swap
                GameState.AllGuns tempPrimaryWeapon = GameState.GetInstance.primaryWeapon;
                // Example: primary A and secondary B, and selecting B as primary gives primary B
                // and secondary A, so the same gun never fills both slots.
                GameState.GetInstance.primaryWeapon =
                    GameState.GetInstance.secondaryWeapon;
                GameState.GetInstance.secondaryWeapon = tempPrimaryWeapon;
            }

            EquipPrimarySecondary();
        }

        // This runs even when the weapon is not owned, so the preview is always redrawn.
        RefreshScroller();

        PreviewUpdated();
    }


    /// <summary>
    /// Mirror of SelectPrimary for the secondary slot, with the swap done when the selected weapon
    /// is the current primary.
    /// </summary>
    public void SelectSecondary()
    {
        if (tutorialState != TutorialState.secondary_confirmed && tutorialState != TutorialState.shop_closed) {
            return;
        }

        bool hasPurchased = false;

        if (PlayerPrefs.GetInt("WeaponPurchased" + (GameState.AllGuns) selectedWeaponItem.weapon.usedGameIndex, 0) == 1)
        {
            hasPurchased = true;
        }


        if (hasPurchased)
        {
            if (GameState.GetInstance.primaryWeapon != (GameState.AllGuns) selectedWeaponItem.weapon.usedGameIndex)
            {
                GameState.GetInstance.secondaryWeapon = (GameState.AllGuns) selectedWeaponItem.weapon.usedGameIndex;
            }
            else
            {
                //If current gun selected as secondary weapon has its respective primary select as preview, swap
                GameState.AllGuns tempSecondaryWeapon = GameState.GetInstance.secondaryWeapon;
                GameState.GetInstance.secondaryWeapon =
                    GameState.GetInstance.primaryWeapon;
                GameState.GetInstance.primaryWeapon = tempSecondaryWeapon;
            }

            EquipPrimarySecondary();
        }
        
        
        RefreshScroller();

        PreviewUpdated();
    }

    public void UpdateGUI()
    {
    }

    /// <summary>
    /// Builds one button per weapon plus a grenade and an armor button under ScrollContent,
    /// widening the content rect for each, then saves the final anchors that ScrollToIndex offsets
    /// from. It expects at least two weapons.
    /// </summary>
    public void populateScrollView(int items)
    //Dynamically creates scroll items on screen//
    {
        //To make adjust space between scroll items
        int spaceBetweenObjects = 232 - (int)((float)Screen.width / Screen.height * 130);
        // The gap shrinks on wider screens and never goes negative: 16:9 gives 232 - 231 = 1, 4:3
        // gives 232 - 173 = 59, and 2.2:1 gives -54, which becomes 0.
        if (spaceBetweenObjects < 0) spaceBetweenObjects = 0;
        
        contentRect.gameObject.GetComponent<HorizontalLayoutGroup>().spacing = spaceBetweenObjects;
        
        // Clearing the list keeps the weapon entries in step with this build; the first weapon
        // entry is at index 0.
        scrollItems.Clear();

        for (int i = 0; i < items + 2; i++)
        {
            
            Vector2 newPos = new Vector2(contentRect.anchorMax.x + itemWidth, contentRect.anchorMax.y);
            contentRect.anchorMax = newPos;
            
            GameObject newScrollItem;

            if (i < items)
            {
                newScrollItem = Instantiate(ScrollItem);

                bool hasUnlocked = false;

                // An item counts as unlocked only when the saved flag is exactly 1.
                if (PlayerPrefs.GetInt("WeaponPurchased" + (GameState.AllGuns) weapons[i].usedGameIndex, 0) ==
                    0)
                {
                    hasUnlocked = false;
                }
                else if (PlayerPrefs.GetInt("WeaponPurchased" + (GameState.AllGuns) weapons[i].usedGameIndex, 0) ==
                         1)
                {
                    hasUnlocked = true;
                }

                WeaponScrollItem weaponScrollItemScript = newScrollItem.GetComponent<WeaponScrollItem>();

                weaponScrollItemScript.AssignItemProperties(i, weapons[i], weapons[i].gunImage,
                    weapons[i].gunName,
                    weapons[i].price.ToString(),
                    weapons[i].currency.ToLower(), hasUnlocked,
                    weapons[i].usedGameIndex);

                
                // Slot markers compare the GameState enum names with each item's key.
                if (GameState.GetInstance.primaryWeapon.ToString() == weaponScrollItemScript.key)
                {
                    weaponScrollItemScript.EnableSelection("Primary");
                }
                else if (GameState.GetInstance.secondaryWeapon.ToString() == weaponScrollItemScript.key)
                {
                    weaponScrollItemScript.EnableSelection("Secondary");
                }
                else
                {
                    weaponScrollItemScript.DisableSelection();
                }

                Button newitemBtn = newScrollItem.GetComponent<Button>();

                // Each weapon button previews itself through PreviewSelected, which reads the
                // clicked object, and also plays the GUI click.
                newitemBtn.onClick.AddListener(PreviewSelected);
                newitemBtn.onClick.AddListener(GUIManager.Instance.ButtonClick);

                scrollItems.Add(weaponScrollItemScript);
            }
            else if (i == items)
            {
                // The grenade and armor entries share the GScrollItem prefab and differ only in
                // their handler and in the image, name and price assigned.
                newScrollItem = Instantiate(GScrollItem);
                selectedGrenadeItem = newScrollItem.GetComponent<GrenadeScrollItem>();
                Button newitemBtn = newScrollItem.GetComponent<Button>();
                newitemBtn.onClick.AddListener(PreviewSelectedGrenade);
                
                int grenadeLevel = PlayerPrefs.GetInt("GrenadeLevel", 1);
                selectedGrenade = WeaponProperties.GetInstance.GetGrenadeProperties(grenadeLevel);
                
                selectedGrenadeItem.AssignItemProperties(grenadeImage, "手雷", selectedGrenade.price.ToString(), selectedGrenade.currency);
            }
            else
            {
               newScrollItem = Instantiate(GScrollItem);
               selectedArmorItem = newScrollItem.GetComponent<GrenadeScrollItem>();
               Button newitemBtn = newScrollItem.GetComponent<Button>();
               newitemBtn.onClick.AddListener(PreviewSelectedArmor);
               
               int armorLevel = PlayerPrefs.GetInt("ArmorLevel", 1);
               Debug.Log("ARMORLEVEL:" + armorLevel);
               selectedArmor = WeaponProperties.GetInstance.GetArmorProperties(armorLevel);
               
               selectedArmorItem.AssignItemProperties(armorImage, "防弹衣", selectedArmor.price.ToString(), selectedArmor.currency);
            }

            // Setting the parent through transform.parent keeps world position, so the scale is
            // reset to 1 afterwards.
            newScrollItem.transform.parent = ScrollContent.transform;
            newScrollItem.transform.localScale = new Vector3(1f, 1f, 1f);
        }

        // The tutorial animator slots of shop_opened and primary_confirmed point at the first two
        // weapon images, which the tutorial asks the player to tap. This needs at least two
        // weapons.
        tutorialStateAnimators[(int) TutorialState.shop_opened] = scrollItems[0].gunImage.GetComponent<Animator>();
        tutorialStateAnimators[(int) TutorialState.primary_confirmed] = scrollItems[1].gunImage.GetComponent<Animator>();
        
        // These are the values after every item has widened the anchor, and ScrollToIndex shifts
        // the offsets relative to them.
        initialAnchorsMax = contentRect.anchorMax;
        initialAnchorsMin = contentRect.anchorMin;

        //Setting initial values to the rectangular positions of Panel

        contentRect.offsetMin = initialAnchorsMin;
        contentRect.offsetMax = initialAnchorsMax;
    }

    /// <summary>
    /// Switches the tutorial step: it clears every highlight and arrow, enables the ones for the
    /// new state, locks or unlocks the store button, and logs a funnel step.
    /// </summary>
    public void UpdateTutorialStateTo(TutorialState tState)
    {
        TutorialState oldState = tutorialState;

        tutorialState = tState;

        //Resetting the states
        foreach (var tutorialStateAnimator in tutorialStateAnimators)
        {
            if (tutorialStateAnimator != null)
            {
                tutorialStateAnimator.enabled = false;
                // The scale is reset because a stopped highlight animation could otherwise leave
                // its image enlarged.
                tutorialStateAnimator.gameObject.GetComponent<RectTransform>().localScale = new Vector3(1f,1f,1f);
            }
        }

        //Disabling all arrows
        foreach (Animator tutorialStateArrow in tutorialStateArrows)
        {
            if (tutorialStateArrow)
            {
                tutorialStateArrow.gameObject.SetActive(false);
            }
        }

        // Both arrays are indexed by the state's ordinal, so they need a slot for every state
        // passed in; a null slot leaves that step without a highlight or arrow.
        if (tutorialStateAnimators[(int) tState] != null)
        {
            tutorialStateAnimators[(int) tState].enabled = true;
        }

        if (tutorialStateArrows[(int) tState] != null)
        {
            tutorialStateArrows[(int) tState].gameObject.SetActive(true);
        }
        
        // Reaching shop_closed saves ShopTutorial as 1, reports it to the Tutorial component on
        // this object and re-enables the store button. Every other state keeps the store button
        // disabled.
        if (tState == TutorialState.shop_closed)
        {
            PlayerPrefs.SetInt("ShopTutorial", 1);
            PlayerPrefs.Save();
            GetComponent<Tutorial>().isShopTutorialDone();
            storeButton.interactable = true;
        }
        else
        {
            storeButton.interactable = false;
        }

        if (tState < TutorialState.shop_closed)
        {
            // Funnel steps are 1-based: shop_opened is step 1 and secondary_confirmed is step 5.
            int funnelStep = (int) tState + 1;
            string stepDescription = tState.ToString();

            AnalyticsManager.GetInstance.FunnelTutorialWithStep(funnelStep, stepDescription);
        }

        // The next tutorial starts only on the step from secondary_confirmed to shop_closed, so
        // repeated shop_closed calls do not start it again.
        if (oldState == TutorialState.secondary_confirmed && tState == TutorialState.shop_closed)
        {
            GetComponent<Tutorial>().RunTutorial();
        }
    }
    
    /// <summary>
    /// Rereads ownership and slot markers for every weapon item and reloads the grenade and armor
    /// entries from their saved levels. The stat bars are written per item, so they end up showing
    /// the last weapon until a preview method runs.
    /// </summary>
    void RefreshScroller() {
        for(int i=0; i<scrollItems.Count+2; i++) {
            if(i<scrollItems.Count) {
                WeaponScrollItem scrollItem = scrollItems[i];
                bool hasUnlocked = false;

                // Like populateScrollView, an item counts as unlocked only when its saved flag is
                // exactly 1.
                if (PlayerPrefs.GetInt("WeaponPurchased" + (GameState.AllGuns) scrollItem.weapon.usedGameIndex, 0) == 0)
                {
                    hasUnlocked = false;
                }
                else if (PlayerPrefs.GetInt("WeaponPurchased" + (GameState.AllGuns) scrollItem.weapon.usedGameIndex, 0) == 1)
                {
                    hasUnlocked = true;
                }

                    
                if(GameState.GetInstance.primaryWeapon.ToString() == scrollItems[i].key) {
                    scrollItems[i].EnableSelection("Primary");
                }
                else if(GameState.GetInstance.secondaryWeapon.ToString() == scrollItems[i].key) {
                    scrollItems[i].EnableSelection("Secondary");
                }
                else {
                    scrollItems[i].DisableSelection();
                }
            
                scrollItems[i].AssignPurchasedProperty(hasUnlocked); 
                
                //calculate and update preview stats
                scrollItems[i].CalculateStats();                
                damageSlider.fillAmount         = GetAdjustedDamage(scrollItems[i].damage) / maxDamage;
                rangeSlider.fillAmount          = GetAdjustedRange(scrollItems[i].range) / maxRange;
                accuracySlider.fillAmount       = scrollItems[i].accuracy / 100f;
            } else if(i == scrollItems.Count) {
                int grenadeLevel = PlayerPrefs.GetInt("GrenadeLevel", 1);
                selectedGrenade = WeaponProperties.GetInstance.GetGrenadeProperties(grenadeLevel);
                selectedGrenadeItem.AssignItemProperties(grenadeImage, "手雷", selectedGrenade.price.ToString(), selectedGrenade.currency);
            } else {
                int armorLevel = PlayerPrefs.GetInt("ArmorLevel", 1);
                Debug.Log("ARMORLEVEL:" + armorLevel);
                selectedArmor = WeaponProperties.GetInstance.GetArmorProperties(armorLevel);
                selectedArmorItem.AssignItemProperties(armorImage, "防弹衣", selectedArmor.price.ToString(), selectedArmor.currency);
            }
        }
    }
    
    
    /// <summary>
    /// Sorts the weapons in place by ascending order value. Each slot i ends with the smallest
    /// value left, because weaponA is replaced after every swap: orders 3,1,2 become 1,3,2 and then
    /// 1,2,3.
    /// </summary>
    private void SortWeaponsArray()
    {
        for (int i = 0; i < weapons.Length - 1; i++)    
        {    
            WeaponProperties.Weapons weaponA = weapons[i];
            
            for (int j = i+1; j < weapons.Length; j++)   
            {    
                WeaponProperties.Weapons weaponB = weapons[j];
                if (weaponB.order < weaponA.order)    
                {    
                    WeaponProperties.Weapons swapHolder = weaponA;
                    weaponA = weaponB;
                    weaponB = swapHolder;
                    
                    weapons[i] = weaponA;
                    weapons[j] = weaponB;
                }    
            }    
        }
    }

    /// <summary>
    /// Hides the normal preview objects and shows the alternate set; EnableFirstPreviewObjects does
    /// the reverse.
    /// </summary>
    public void DisableFirstPreviewObjects()
    {
        foreach (var firstPreviewObject in firstPreviewObjects)
        {
            firstPreviewObject.SetActive(false);
        }

        foreach (var firstPreviewToShow in firstPreviewObjectsToShow)
        {
            firstPreviewToShow.SetActive(true);
        }
    }

    public void EnableFirstPreviewObjects()
    {
        foreach (var firstPreviewObject in firstPreviewObjects)
        {
            firstPreviewObject.SetActive(true);
        }
        
        foreach (var firstPreviewToShow in firstPreviewObjectsToShow)
        {
            firstPreviewToShow.SetActive(false);
        }
    }
    /// <summary>
    /// Values up to 100 pass through unchanged; above that only a tenth of the excess counts, so
    /// 200 becomes 110.
    /// </summary>
    public float GetAdjustedDamage(float damage)
    {
        if (damage > maxDamageBase)
        { 
            damage = maxDamageBase + (damage - maxDamageBase)/10f;
        }

        return damage;
    }

    /// <summary>
    /// Same scaling as GetAdjustedDamage with base 50, so a range of 90 becomes 54.
    /// </summary>
    public float GetAdjustedRange(float range)
    {
        if (range > maxRangeBase)
        {
            range = maxRangeBase + (range - maxRangeBase)/10f;
        }

        return range;
    }
}
