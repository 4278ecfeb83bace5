/*
 * Each test drives one shop job through a ShopScene by pressing named buttons, tapping scroll
 * items by index and stepping frames, then checks the panels, labels and saved PlayerPrefs values.
 * Every test begins with Load, which wipes the preference store, seeds the tutorial flag, cash,
 * medals and any extra keys, and then builds a new scene. The scene's start reads that state, so
 * the seeding must come before construction. Shared statics and a redirected Console make the
 * tests depend on one another's cleanup, so they run one at a time.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>One test a job of the shop, driven through the example's scene and its buttons.</summary>
public class ShopJobTests
{
    /// <summary>A new scene on a fresh profile whose shop tutorial is done, unless told otherwise.</summary>
    internal static ShopScene Load(int cash = 0, int medals = 0, bool tutorialDone = true, params (string key, int value)[] prefs)
    {
        // Clears only the in-memory store, which removes every key left by an earlier test; the
        // stub loads its file once, so nothing is read back from disk.
        PlayerPrefs.DeleteAll();
        // With tutorialDone false the flag is 0, and the new scene starts the shop tutorial
        // instead of waiting for the open button.
        PlayerPrefs.SetInt("ShopTutorial", tutorialDone ? 1 : 0);
        PlayerPrefs.SetInt("StatstotalCash", cash);
        PlayerPrefs.SetInt("StatstotalMedals", medals);
        foreach ((string key, int value) in prefs)
        {
            PlayerPrefs.SetInt(key, value);
        }
        // All keys are set before the scene exists, because the scene reads them at start and the
        // tests check what it built from them.
        return new ShopScene();
    }

    [Fact]
    public void StartBuildsTheScrollViewFromTheConfiguration()
    {
        // The equipped slots are stored as the AllGuns value cast to int, so here SMG is primary
        // and Revolver is secondary.
        ShopScene scene = Load(prefs: new[] { ("primaryWeaponGun", (int) GameState.AllGuns.SMG), ("secWeaponGun", (int) GameState.AllGuns.Revolver) });
        Transform content = scene.shop.ScrollContent.transform;

        // 12 weapon items followed by the grenade item at index 12 and the armor item at index 13.
        Assert.Equal(14, content.childCount);
        WeaponScrollItem first = content.GetChild(0).GetComponent<WeaponScrollItem>();
        WeaponScrollItem second = content.GetChild(1).GetComponent<WeaponScrollItem>();
        Assert.Equal(("手枪", "0", "Pistol"), (first.gunName.text, first.gunImage.sprite.name, first.key));
        Assert.Equal("5_glow", second.weapon.gunGlow.name);
        // The profile owns nothing, so even the first gun shows its lock and no selection badge.
        Assert.True(first.lockImage.activeSelf);
        Assert.False(first.selectionBadge.activeSelf);
        // Item 1 is the SMG and item 2 the Revolver, so their badges repeat the two slots seeded
        // above.
        Assert.Equal("Primary", second.selectionText.text);
        Assert.Equal("Secondary", content.GetChild(2).GetComponent<WeaponScrollItem>().selectionText.text);
        Assert.Equal("手雷", content.GetChild(12).GetComponent<GrenadeScrollItem>().itemName.text);
        Assert.Equal("防弹衣", content.GetChild(13).GetComponent<GrenadeScrollItem>().itemName.text);
    }

    [Fact]
    public void OpenCloseAndCountersRefreshEachFrame()
    {
        // A single tuple is enough here because prefs is a params array.
        ShopScene scene = Load(cash: 1234, prefs: ("Grenades", 3));
        Assert.True(scene.Press("open"));
        // Medals are changed after the shop opens, and the label shows 7 only after a frame
        // passes, so the counters are read again each frame and not only when the shop opens.
        // Armor reads 0 because HasArmor was never set.
        GameStatisticsManager.Instance.totalMedals = 7;
        scene.Frame();

        Assert.True(scene.shop.shopPanelObj.activeSelf);
        Assert.Equal(("1234", "7", "3", "0"), (scene.shop.cashLabel.text, scene.shop.medalLabel.text, scene.shop.grenadeLabel.text, scene.shop.armorLabel.text));
        scene.Press("close");
        Assert.False(scene.shop.shopPanelObj.activeSelf);
    }

    [Fact]
    public void PreviewShowsTheTappedItemAndStepsThroughTheList()
    {
        ShopScene scene = Load();
        scene.Press("open");
        scene.Tap(2);
        Assert.Equal(("左轮手枪", "800"), (scene.shop.gunName.text, scene.shop.gunPrice.text));
        // The revolver's bars fill to 55 of 120 for damage and 25 of 65 for range, compared to
        // four decimal places.
        Assert.Equal(55f / 120f, scene.shop.damageSlider.fillAmount, 4);
        Assert.Equal(25f / 65f, scene.shop.rangeSlider.fillAmount, 4);

        // Stepping to another item must scroll the content, so its left offset is expected to
        // change.
        float scroll = scene.shop.contentRect.offsetMin.x;
        scene.Press("next");
        Assert.Equal("霰弹枪", scene.shop.gunName.text);
        Assert.NotEqual(scroll, scene.shop.contentRect.offsetMin.x);
        scene.Press("prev");
        Assert.Equal("左轮手枪", scene.shop.gunName.text);

        // Item 11 is the last weapon, so next moves on to the grenade, whose preview hides the gun
        // stats panel.
        scene.Tap(11);
        scene.Press("next");
        Assert.Equal(("手雷", false), (scene.shop.gunName.text, scene.shop.statsPanel.activeSelf));
        scene.Press("next");
        Assert.Equal(("防弹衣", "5"), (scene.shop.gunName.text, scene.shop.gunPrice.text));
        // Armor at its starting level lights only the first level image.
        Assert.True(scene.shop.weaponLevelImages[0].activeSelf);
    }

    [Fact]
    public void BuyingAGunSpendsCashOwnsItAndEquipsItAsPrimary()
    {
        // 1000 cash less the revolver's price of 800 leaves the 200 asserted below.
        ShopScene scene = Load(cash: 1000);
        scene.Press("open");
        scene.Tap(2);
        scene.Press("buy");
        // Cancel closes the confirmation without spending anything; the second buy shows that the
        // popup opens again.
        scene.Press("cancel");
        Assert.False(scene.shop.confirmPurchase.activeSelf);

        scene.Press("buy");
        Assert.True(scene.shop.confirmPurchase.activeSelf);
        scene.Press("confirm");

        Assert.False(scene.shop.confirmPurchase.activeSelf);
        Assert.Equal(200, PlayerPrefs.GetInt("StatstotalCash"));
        Assert.Equal((1, 1), (PlayerPrefs.GetInt("WeaponPurchasedRevolver"), PlayerPrefs.GetInt("WeaponLevelRevolver")));
        Assert.Equal(GameState.AllGuns.Revolver, GameState.GetInstance.primaryWeapon);
        // Once the gun is owned, its preview offers an upgrade in place of a purchase.
        Assert.True(scene.shop.upgradeText.activeSelf);
    }

    [Fact]
    public void UpgradingAnOwnedGunShowsTheGainsAndRaisesItsLevel()
    {
        // Pistol is item 0 and selected on opening, so buy on an owned gun opens the upgrade
        // confirmation and not the purchase.
        ShopScene scene = Load(cash: 1000, prefs: new[] { ("WeaponPurchasedPistol", 1), ("WeaponLevelPistol", 1) });
        scene.Press("open");
        scene.Press("buy");

        Assert.True(scene.shop.confirmUpgrade.activeSelf);
        Assert.Equal(("5", "2", "3"), (scene.shop.damageNumUpgrade.text, scene.shop.rangeNumUpgrade.text, scene.shop.accuracyNumUpgrade.text));
        // The popup's two damage bars show the current 30 and the upgraded 35 out of 120, which
        // matches the +5 damage label.
        Assert.Equal(30f / 120f, scene.shop.damageSliderPop.fillAmount, 4);
        Assert.Equal(35f / 120f, scene.shop.damageSliderPopUpgrade.fillAmount, 4);
        scene.Press("confirm");

        // Level 1 becomes 2 and the upgrade costs 300 (1000 to 700); the second level image then
        // lights.
        Assert.Equal((2, 700), (PlayerPrefs.GetInt("WeaponLevelPistol"), PlayerPrefs.GetInt("StatstotalCash")));
        Assert.True(scene.shop.weaponLevelImages[1].activeSelf);
    }

    [Fact]
    public void BuyingGrenadesAndArmorAddsOneEach()
    {
        ShopScene scene = Load(cash: 1000, medals: 10);
        scene.Press("open");
        scene.Tap(12);
        scene.Press("buy");
        scene.Press("confirm");
        scene.Tap(13);
        scene.Press("buy");
        scene.Press("confirm");
        // A frame is needed to refresh the labels. Between them the two buys take 200 cash and 5
        // medals (1000 to 800, 10 to 5).
        scene.Frame();

        Assert.Equal((1, 1), (PlayerPrefs.GetInt("Grenades"), PlayerPrefs.GetInt("HasArmor")));
        Assert.Equal(("800", "5", "1"), (scene.shop.cashLabel.text, scene.shop.medalLabel.text, scene.shop.armorLabel.text));
    }

    [Fact]
    public void UpgradingGrenadeAndArmorRaisesTheirLevel()
    {
        // Grenade and armor upgrades use their own upgrade button. Both start at level 1 and
        // together cost 3500 (5000 to 1500).
        ShopScene scene = Load(cash: 5000);
        scene.Press("open");
        scene.Tap(12);
        scene.Press("upgrade");
        scene.Press("confirm");
        scene.Tap(13);
        scene.Press("upgrade");
        scene.Press("confirm");

        Assert.Equal((2, 2), (PlayerPrefs.GetInt("GrenadeLevel"), PlayerPrefs.GetInt("ArmorLevel")));
        Assert.Equal(1500, PlayerPrefs.GetInt("StatstotalCash"));
        // Upgrading grenades raises only their level and adds no grenade to the count.
        Assert.Equal(0, PlayerPrefs.GetInt("Grenades"));
        // After the upgrade, the price label shows 15 for level-2 armor, where it showed 5 at
        // level 1.
        Assert.Equal("15", scene.shop.gAPrice.text);
    }

    [Fact]
    public void EquippedGunsAreSavedAndReadBackByTheNextStart()
    {
        ShopScene scene = Load(prefs: new[] { ("WeaponPurchasedRevolver", 1), ("WeaponPurchasedSMG", 1) });
        scene.Press("open");
        scene.Tap(2);
        scene.Press("primary");
        scene.Tap(1);
        scene.Press("secondary");

        // PlayerPrefs are not reset, so this second scene starts from the slots saved by the
        // presses above.
        new ShopScene();
        Assert.Equal((GameState.AllGuns.Revolver, GameState.AllGuns.SMG), (GameState.GetInstance.primaryWeapon, GameState.GetInstance.secondaryWeapon));
    }

    [Fact]
    public void ShopTutorialWalksANewProfileThroughBothStarterGuns()
    {
        StringWriter log = new StringWriter();
        // Console output is captured because the tutorial steps are checked only through their
        // logged lines.
        Console.SetOut(log);
        ShopScene scene = Load(tutorialDone: false);
        Assert.Equal(ShopManagerNew.TutorialState.shop_opened, scene.shop.tutorialState);
        Assert.True(scene.shop.shopPanelObj.activeSelf);
        // The tutorial opens the shop by itself and locks the store button until it finishes.
        Assert.False(scene.shop.storeButton.interactable);

        scene.Tap(0);
        // In the tutorial, buy on the highlighted gun confirms the slot directly and spends
        // nothing, since the profile has 0 cash.
        scene.Press("buy");
        Assert.Equal(ShopManagerNew.TutorialState.primary_confirmed, scene.shop.tutorialState);
        scene.Tap(1);
        scene.Press("buy");
        // Standard output is restored before the asserts, so a failing assert does not leave later
        // tests writing into this StringWriter.
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });

        Assert.Equal(ShopManagerNew.TutorialState.shop_closed, scene.shop.tutorialState);
        Assert.True(scene.shop.storeButton.interactable);
        // Finishing sets ShopTutorial to 1, so a later start skips the tutorial.
        Assert.Equal(1, PlayerPrefs.GetInt("ShopTutorial"));
        Assert.True(scene.nextStepHint.activeSelf);
        Assert.Equal((GameState.AllGuns.Pistol, GameState.AllGuns.SMG), (GameState.GetInstance.primaryWeapon, GameState.GetInstance.secondaryWeapon));
        Assert.All(new[] { "1 shop_opened", "2 primary_selected", "3 primary_confirmed", "4 secondary_selected", "5 secondary_confirmed" },
            step => Assert.Contains("tutorial step " + step, log.ToString()));
    }

    [Fact]
    public void RewardedAdFromThePopupCreditsThePopupsCurrency()
    {
        ShopScene scene = Load();
        scene.Press("open");
        scene.Tap(2);
        scene.Press("buy");
        // The revolver costs 800 against 0 cash, so buying opens the shortfall popup. Only the
        // cash button is shown, labelled with its 500 reward.
        Assert.True(scene.shop.notEnoughMedals.activeSelf);
        Assert.True(scene.shop.cashButtonsInPopup[2].activeSelf);
        Assert.False(scene.shop.medalButtonsInPopup[2].activeSelf);
        Assert.Equal("500", scene.shop.cashButtonsInPopup[2].GetComponentInChildren<UnityEngine.UI.Text>().text);

        Assert.True(scene.Press("ad"));
        Assert.False(scene.shop.notEnoughMedals.activeSelf);
        // The ad credits both the running statistics and the saved preference.
        Assert.Equal((500, 500), (GameStatisticsManager.Instance.totalCash, PlayerPrefs.GetInt("StatstotalCash")));
    }

    [Fact]
    public void FirstLoadWithDefaultWeaponsGivesAndEquipsTheStarterGunsOnce()
    {
        Load(prefs: ("DefaultWeaponsEnabled", 1));
        // Load already started one scene; this second start must not give or level up the guns
        // again, so both levels stay at 1.
        new ShopScene();

        Assert.Equal((1, 1), (PlayerPrefs.GetInt("WeaponLevelPistol"), PlayerPrefs.GetInt("WeaponLevelSMG")));
        Assert.Equal(1, PlayerPrefs.GetInt("WeaponPurchasedSMG"));
        Assert.Equal((GameState.AllGuns.Pistol, GameState.AllGuns.SMG), (GameState.GetInstance.primaryWeapon, GameState.GetInstance.secondaryWeapon));
    }
}
