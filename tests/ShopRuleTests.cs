/*
 * Tests the rules and error paths behind the shop's jobs, reusing ShopJobTests.Load through a
 * static using so that each test starts from the same freshly seeded profile. The tests cover a
 * refused purchase and its popup, caps on upgrading, how the upgrade popup shows a zero gain,
 * swapping slots, the tutorial's guard on taps and buttons, stat bar scaling, weapon order and
 * rewarded ads that are not ready. The last test runs Program.Main on typed input and checks its
 * console replies.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using static ShopJobTests;

/// <summary>The rules and error paths that the shop's jobs rest on.</summary>
public class ShopRuleTests
{
    [Fact]
    public void NotEnoughCurrencyOpensThePopupAndSpendsNothing()
    {
        ShopScene scene = Load(cash: 100);
        scene.Press("open");
        // Item 5 is the Carbine. With 100 cash the purchase is refused, and the popup offers
        // medals, which is the currency the Carbine lacks.
        scene.Tap(5);
        scene.Press("buy");

        Assert.True(scene.shop.notEnoughMedals.activeSelf);
        Assert.False(scene.shop.confirmPurchase.activeSelf);
        Assert.True(scene.shop.medalButtonsInPopup[2].activeSelf);
        Assert.False(scene.shop.cashButtonsInPopup[2].activeSelf);
        scene.Press("cancel");

        Assert.False(scene.shop.notEnoughMedals.activeSelf);
        Assert.Equal((100, 0, 0), (PlayerPrefs.GetInt("StatstotalCash"), PlayerPrefs.GetInt("StatstotalMedals"), PlayerPrefs.GetInt("WeaponPurchasedCarbine")));
    }

    [Fact]
    public void UpgradeButtonsGoAtTheCap()
    {
        ShopScene scene = Load(cash: 5000, prefs: new[] {
            ("WeaponPurchasedRevolver", 1), ("WeaponLevelRevolver", 4), ("WeaponPurchasedShotgun", 1), ("WeaponLevelShotgun", 4),
            ("GrenadeLevel", 3), ("ArmorLevel", 3) });
        scene.Press("open");
        scene.Tap(2);
        // At level 4 the revolver has no buy button, and grenade and armor at level 3 have no
        // upgrade button.
        Assert.False(scene.shop.buyButton.activeSelf);
        scene.Tap(3);
        Assert.True(scene.shop.upgradeText.activeSelf);
        scene.Tap(12);
        Assert.False(scene.shop.gAUpgradeButton.activeSelf);
        scene.Tap(13);
        Assert.False(scene.shop.gAUpgradeButton.activeSelf);
    }

    [Fact]
    public void UpgradePopupBlanksAZeroAccuracyGain()
    {
        ShopScene scene = Load(cash: 1000, prefs: new[] { ("WeaponPurchasedRevolver", 1), ("WeaponLevelRevolver", 1) });
        scene.Press("open");
        scene.Tap(2);
        scene.Press("buy");

        // The revolver's upgrade adds 6 damage and no accuracy, and a zero gain is shown as an
        // empty label and not as "0".
        Assert.Equal(("6", ""), (scene.shop.damageNumUpgrade.text, scene.shop.accuracyNumUpgrade.text));
    }

    [Fact]
    public void ChoosingTheGunInTheOtherSlotSwapsTheSlots()
    {
        ShopScene scene = Load(prefs: new[] {
            ("WeaponPurchasedPistol", 1), ("WeaponPurchasedSMG", 1), ("secWeaponGun", (int) GameState.AllGuns.SMG) });
        scene.Press("open");
        scene.Tap(1);
        // The SMG is already secondary, so making it primary moves the old primary, Pistol, into
        // the secondary slot. Pressing secondary on it swaps them back.
        scene.Press("primary");
        Assert.Equal((GameState.AllGuns.SMG, GameState.AllGuns.Pistol), (GameState.GetInstance.primaryWeapon, GameState.GetInstance.secondaryWeapon));

        scene.Press("secondary");
        Assert.Equal((GameState.AllGuns.Pistol, GameState.AllGuns.SMG), (GameState.GetInstance.primaryWeapon, GameState.GetInstance.secondaryWeapon));
        Assert.Equal("Secondary", scene.shop.scrollItems[1].selectionText.text);
    }

    [Fact]
    public void TutorialIgnoresTapsOffTheHighlightedGunAndKeepsTheShopOpen()
    {
        ShopScene scene = Load(tutorialDone: false);
        scene.Tap(3);
        Assert.Equal(ShopManagerNew.TutorialState.shop_opened, scene.shop.tutorialState);
        // A tap on any gun but the highlighted one leaves the state unchanged and opens no
        // preview.
        Assert.False(scene.shop.gunImage.gameObject.activeInHierarchy);

        scene.Tap(0);
        scene.Tap(2);
        scene.Press("next");
        scene.Press("close");
        // After the primary is selected, taps, next and close have no effect: the pistol stays
        // shown and the shop cannot be closed or reopened.
        Assert.Equal((ShopManagerNew.TutorialState.primary_selected, "手枪"), (scene.shop.tutorialState, scene.shop.gunName.text));
        Assert.True(scene.shop.shopPanelObj.activeSelf);
        Assert.False(scene.Press("open"));
    }

    [Fact]
    public void BarsCompressStatsAboveTheBases()
    {
        ShopManagerNew shop = Load().shop;

        // The asserted pairs fit a base of 100 for damage and 50 for range, keeping a tenth of any
        // excess: 160 gives 100 + 6 = 106, 80 gives 50 + 3 = 53, and values below the base pass
        // unchanged.
        Assert.Equal((106f, 90f), (shop.GetAdjustedDamage(160f), shop.GetAdjustedDamage(90f)));
        Assert.Equal((53f, 40f), (shop.GetAdjustedRange(80f), shop.GetAdjustedRange(40f)));
    }

    [Fact]
    public void WeaponsComeSortedByOrder()
    {
        ShopManagerNew shop = Load().shop;

        Assert.Equal(Enumerable.Range(1, 12), shop.weapons.Select(weapon => weapon.order));
        // The scroll items hold the same weapons in the same order.
        Assert.Equal(shop.weapons, shop.scrollItems.Select(item => item.weapon));
    }

    [Fact]
    public void AdButtonsAreGreyedAndCreditNothingWhenNoAdIsReady()
    {
        ShopScene scene = Load();
        scene.ads.rewardedAdReady = false;
        scene.Press("open");
        scene.Tap(2);
        scene.Press("buy");

        // With no ad ready, every ad button is dimmed to half alpha, and pressing one credits
        // nothing and leaves the popup open.
        Assert.All(scene.shop.adButtonImages, image => Assert.Equal(0.5f, image.color.a));
        scene.Press("ad");
        Assert.True(scene.shop.notEnoughMedals.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("StatstotalCash"));
    }

    [Fact]
    public void TheExampleAnswersTypedCommandsAndStopsAtTheEndOfInput()
    {
        PlayerPrefs.DeleteAll();
        StringWriter output = new StringWriter();
        Console.SetOut(output);
        // DeleteAll leaves no ShopTutorial key, so the example starts in the tutorial. The bad
        // command and the bare tap are answered, tap 0 selects the primary, and the end of input
        // ends Main.
        Console.SetIn(new StringReader("fly\ntap\ntap 0\n"));
        Program.Main();
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });

        Assert.Contains("unknown command", output.ToString());
        Assert.Contains("tap needs a scroll item number", output.ToString());
        Assert.Contains("tutorial primary_selected", output.ToString());
    }
}
