// The host's part, done here because Unity is not: builds what the shop's scene and prefabs hold
// (objects, components, public fields, button wiring), then makes the engine's calls: Awake and
// Start on load, Update each frame, taps and clicks.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The constructor builds the whole hierarchy first, then sends Awake to every scripted object, and
/// only after that sends Start. This way every Awake has run before any Start.
/// </summary>
public class ShopScene
{
    public readonly ShopManagerNew shop;
    /// <summary>
    /// Public so callers can reach the ad manager, for instance its rewardedAdReady flag.
    /// </summary>
    public readonly AdsManagerRG ads;
    public readonly GameObject nextStepHint;

    /// <summary>The scene's buttons by command name; a name may stand for one button in each popup.</summary>
    public readonly Dictionary<string, List<Button>> buttons = new Dictionary<string, List<Button>>();

    /// <summary>
    /// Managers come before Shop, so GUIManager, GameStatisticsManager and AdsManagerRG set their
    /// Instance in Awake before the shop's own Awake is sent.
    /// </summary>
    private readonly GameObject[] scripted;

    public ShopScene()
    {
        GameObject canvas = new GameObject("Canvas");

        GameObject managers = new GameObject("Managers");
        GUIManager gui = managers.AddComponent<GUIManager>();
        gui.audioSource = managers.AddComponent<AudioSource>();
        gui.buttonClickSound = new AudioClip { name = "button_click" };
        gui.gunBuySound = new AudioClip { name = "gun_buy" };
        gui.gunUpgradeSound = new AudioClip { name = "gun_upgrade" };
        managers.AddComponent<GameStatisticsManager>();
        ads = managers.AddComponent<AdsManagerRG>();
        // Assigned by hand; Tap records its selection on this EventSystem.
        EventSystem.current = managers.AddComponent<EventSystem>();

        GameObject shopObject = new GameObject("Shop");
        shop = shopObject.AddComponent<ShopManagerNew>();
        Tutorial tutorial = shopObject.AddComponent<Tutorial>();
        scripted = new[] { managers, shopObject };

        GameObject mainMenu = Child(canvas, "MainMenu");
        shop.storeButton = AddButton("open", mainMenu, "StoreButton", shop.ShowShopMenu);
        // Stays hidden until Tutorial.RunTutorial activates it.
        nextStepHint = tutorial.nextStepHint = Label(mainMenu, "NextStepHint", "点击开始游戏").gameObject;
        nextStepHint.SetActive(false);

        // The panel starts closed. On a profile without the ShopTutorial flag, Tutorial.Start
        // opens it.
        GameObject panel = shop.shopPanelObj = Child(canvas, "ShopPanel");
        panel.SetActive(false);
        AddButton("close", panel, "Close", shop.HideShopMenu);
        AddButton("next", panel, "Next", shop.NextWeapon);
        AddButton("prev", panel, "Previous", shop.PreviousWeapon);
        shop.cashLabel = Label(panel, "Cash");
        shop.medalLabel = Label(panel, "Medals");
        shop.grenadeLabel = Label(panel, "Grenades");
        shop.armorLabel = Label(panel, "Armor");

        // Tap and Print treat this object's children as the scroll items.
        shop.ScrollContent = Child(panel, "ScrollContent");
        shop.ScrollContent.AddComponent<HorizontalLayoutGroup>();
        shop.contentRect = shop.ScrollContent.GetComponent<RectTransform>();
        // The two item templates are created without a parent, so they sit outside the canvas and
        // never print as scroll items.
        shop.ScrollItem = GunItemPrefab();
        shop.GScrollItem = GrenadeItemPrefab();
        shop.grenadeImage = new Sprite { name = "grenade" };
        shop.grenadeGlow = new Sprite { name = "grenade_glow" };
        shop.armorImage = new Sprite { name = "armor" };
        shop.armorGlow = new Sprite { name = "armor_glow" };

        // The preview stays hidden while the tutorial points at the first gun.
        GameObject preview = Child(panel, "Preview");
        shop.firstPreviewObjects = new[] { preview };
        shop.firstPreviewObjectsToShow = new[] { Label(panel, "TapFirstGunHint", "点击第一把枪").gameObject };
        shop.gunImage = Picture(preview, "GunImage");
        shop.gunGlow = Picture(preview, "GunGlow");
        shop.gunName = Label(preview, "GunName");
        shop.upgradeParticles = Child(preview, "UpgradeParticles");
        // Creates five pips named LevelPip1 to LevelPip5, in that array order.
        shop.weaponLevelImages = Enumerable.Range(1, 5).Select(pip => Child(preview, "LevelPip" + pip)).ToArray();
        shop.statsPanel = Child(preview, "Stats");
        shop.damageSlider = Picture(shop.statsPanel, "Damage");
        shop.rangeSlider = Picture(shop.statsPanel, "Range");
        shop.accuracySlider = Picture(shop.statsPanel, "Accuracy");

        // The only "buy" button. Program reads its Animator through buttons["buy"][0].
        Button buyButton = AddButton("buy", preview, "BuyButton", shop.ConfirmPurchasePopup);
        shop.buyButton = buyButton.gameObject;
        shop.buyText = Label(shop.buyButton, "BuyText", "购买").gameObject;
        shop.upgradeText = Label(shop.buyButton, "UpgradeText", "升级").gameObject;
        shop.gunPrice = Label(shop.buyButton, "Price");
        shop.cashImage = Child(shop.buyButton, "CashIcon");
        shop.medalImage = Child(shop.buyButton, "MedalIcon");

        shop.gAUpgradeButton = AddButton("upgrade", preview, "GrenadeArmorUpgrade", shop.ConfirmGrenadeUpgrade).gameObject;
        shop.gAPrice = Label(shop.gAUpgradeButton, "Price");
        shop.gAcashImage = Child(shop.gAUpgradeButton, "CashIcon");
        shop.gAmedalImage = Child(shop.gAUpgradeButton, "MedalIcon");

        shop.selectedImage = new Sprite { name = "selected" };
        shop.unselectedImage = new Sprite { name = "unselected" };
        // Each slot button is named after its command. Its Image carries the selected or
        // unselected sprite that Print compares.
        shop.primaryText = SlotButton("primary", preview, "主武器", shop.SelectPrimary);
        shop.secondaryText = SlotButton("secondary", preview, "副武器", shop.SelectSecondary);

        shop.confirmPurchase = Popup(canvas, "ConfirmPurchase", shop.VanishConfirmPurchase);
        // Both popups' Confirm buttons call shop.Purchase and share the "confirm" command. Press
        // fires the first one that can be clicked, which is the one in the open popup.
        AddButton("confirm", shop.confirmPurchase, "Confirm", shop.Purchase);
        shop.confirmUpgrade = Popup(canvas, "ConfirmUpgrade", shop.VanishConfirmUpgrade);
        AddButton("confirm", shop.confirmUpgrade, "Confirm", shop.Purchase);
        shop.damageSliderPop = Picture(shop.confirmUpgrade, "Damage");
        shop.rangeSliderPop = Picture(shop.confirmUpgrade, "Range");
        shop.accuracySliderPop = Picture(shop.confirmUpgrade, "Accuracy");
        shop.damageSliderPopUpgrade = Picture(shop.confirmUpgrade, "DamageNext");
        shop.rangeSliderPopUpgrade = Picture(shop.confirmUpgrade, "RangeNext");
        shop.accuracySliderPopUpgrade = Picture(shop.confirmUpgrade, "AccuracyNext");
        shop.damageNumUpgrade = Label(shop.confirmUpgrade, "DamageGain");
        shop.rangeNumUpgrade = Label(shop.confirmUpgrade, "RangeGain");
        shop.accuracyNumUpgrade = Label(shop.confirmUpgrade, "AccuracyGain");
        shop.notEnoughMedals = Popup(canvas, "NotEnough", shop.vanishNotEnough);
        GameObject[] popups = { shop.confirmPurchase, shop.confirmUpgrade, shop.notEnoughMedals };
        // The arrays follow popup order (purchase, upgrade, not enough). adButtonImages lists the
        // three cash images first, then the three medal images.
        shop.cashButtonsInPopup = popups.Select(popup => AdButton(popup, "CashAd")).ToArray();
        shop.medalButtonsInPopup = popups.Select(popup => AdButton(popup, "MedalAd")).ToArray();
        shop.adButtonImages = shop.cashButtonsInPopup.Concat(shop.medalButtonsInPopup).Select(ad => ad.GetComponent<Image>()).ToArray();

        // One slot for each tutorial state. Slots 0 and 2 (the first two guns) are filled by the shop.
        Animator buyPointer = shop.buyButton.AddComponent<Animator>();
        buyPointer.enabled = false;
        // Seven entries, one per tutorial state index. The buy pointer serves indexes 1 and 3.
        shop.tutorialStateAnimators = new[] { null, buyPointer, null, buyPointer, null, null, null };
        // Four arrows under the panel, padded with three nulls to the same seven entries.
        shop.tutorialStateArrows = new[] { "ArrowToFirstGun", "ArrowToBuy", "ArrowToSecondGun", "ArrowToBuy" }
            .Select(arrow => Child(panel, arrow).AddComponent<Animator>()).Concat(new Animator[3]).ToArray();
        foreach (Animator arrow in shop.tutorialStateArrows.Where(arrow => arrow))
        {
            arrow.gameObject.SetActive(false);
        }

        foreach (GameObject script in scripted)
        {
            // SendMessage reaches each component on the object that has the named method, so one
            // call serves all of that object's scripts.
            script.SendMessage("Awake");
        }
        foreach (GameObject script in scripted)
        {
            script.SendMessage("Start");
        }
    }

    /// <summary>One frame: Update on every script.</summary>
    public void Frame()
    {
        // Keeps the same managers-then-shop order as Awake and Start.
        foreach (GameObject script in scripted)
        {
            script.SendMessage("Update");
        }
    }

    /// <summary>Clicks the first button of that name that is on the screen and interactable.</summary>
    public bool Press(string name)
    {
        // Any stops at the first successful click, so only one of several buttons sharing a name
        // fires. An unknown name throws KeyNotFoundException, which is why Program checks
        // ContainsKey first.
        return buttons[name].Any(Click);
    }

    /// <summary>Taps scroll item n (the guns, then grenade, then armor): selects it, then clicks it.</summary>
    public bool Tap(int n)
    {
        // GetChild throws for an n outside the children, so callers check the range first.
        GameObject item = shop.ScrollContent.transform.GetChild(n).gameObject;
        // The selection is recorded before the click, so anything the click runs sees this item as
        // currentSelectedGameObject.
        EventSystem.current.SetSelectedGameObject(item);
        return Click(item.GetComponent<Button>());
    }

    private static bool Click(Button button)
    {
        // activeInHierarchy needs every parent to be active, so buttons in a closed panel or a
        // hidden popup report false.
        if (!button.interactable || !button.gameObject.activeInHierarchy)
        {
            return false;
        }
        button.onClick.Invoke();
        return true;
    }

    private static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    private static Text Label(GameObject parent, string name, string text = "")
    {
        Text label = Child(parent, name).AddComponent<Text>();
        label.text = text;
        return label;
    }

    private static Image Picture(GameObject parent, string name)
    {
        return Child(parent, name).AddComponent<Image>();
    }

    private Button AddButton(string command, GameObject parent, string name, UnityAction onClick)
    {
        Button button = Child(parent, name).AddComponent<Button>();
        // Buttons are listed under the command in creation order, which is the order Press tries
        // them.
        button.onClick.AddListener(onClick);
        if (!buttons.ContainsKey(command))
        {
            buttons[command] = new List<Button>();
        }
        buttons[command].Add(button);
        return button;
    }

    private Text SlotButton(string command, GameObject parent, string text, UnityAction onClick)
    {
        Button button = AddButton(command, parent, command, onClick);
        button.gameObject.AddComponent<Image>();
        // Returns the label, whose parent is the button. Print depends on that to find the slot's
        // Image.
        return Label(button.gameObject, "Text", text);
    }

    private GameObject Popup(GameObject parent, string name, UnityAction onCancel)
    {
        GameObject popup = Child(parent, name);
        // Popups start hidden. Each one gets its own Cancel button under the shared "cancel"
        // command.
        popup.SetActive(false);
        AddButton("cancel", popup, "Cancel", onCancel);
        return popup;
    }

    private GameObject AdButton(GameObject popup, string name)
    {
        // All six ad buttons run the same handler. The Image added next carries the alpha that
        // Print reads as greyed.
        Button button = AddButton("ad", popup, name, shop.ShowRewardedAdIfAvailable);
        button.gameObject.AddComponent<Image>();
        // The Reward label starts empty; Print shows whatever text it holds after the shop fills
        // it.
        Label(button.gameObject, "Reward");
        return button.gameObject;
    }

    private static GameObject GunItemPrefab()
    {
        GameObject item = new GameObject("GunItem");
        // Only gun items get a fixed size of 200 by 150.
        item.GetComponent<RectTransform>().sizeDelta = new Vector2(200f, 150f);
        item.AddComponent<Button>();
        WeaponScrollItem script = item.AddComponent<WeaponScrollItem>();
        script.gunImage = Picture(item, "Image");
        // The disabled Animator on the image is the per-item tutorial pointer that Print marks
        // with "tap here".
        script.gunImage.gameObject.AddComponent<Animator>().enabled = false;
        script.gunName = Label(item, "Name");
        script.gunPrice = Label(item, "Price");
        script.cashImage = Child(item, "CashIcon");
        script.medalImage = Child(item, "MedalIcon");
        script.lockImage = Child(item, "Lock");
        script.selectionBadge = Child(item, "Badge");
        script.selectionText = Label(script.selectionBadge, "Text");
        return item;
    }

    private static GameObject GrenadeItemPrefab()
    {
        // Unlike the gun item, this one has no size, no pointer, no lock and no selection badge.
        GameObject item = new GameObject("GrenadeItem");
        item.AddComponent<Button>();
        GrenadeScrollItem script = item.AddComponent<GrenadeScrollItem>();
        script.itemImage = Picture(item, "Image");
        script.itemName = Label(item, "Name");
        script.itemPrice = Label(item, "Price");
        script.cashImage = Child(item, "CashIcon");
        script.medalImage = Child(item, "MedalIcon");
        return item;
    }
}
