// The start: loads the shop's scene, then reads one command a line, clicks that button (or taps
// scroll item N), runs one frame and prints what the screen shows. At the end of input it stops.
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Printed only for an unknown command. Apart from tap and quit, these are exactly the command
    /// keys that ShopScene registers in its buttons dictionary.
    /// </summary>
    private const string Commands = "open, close, tap N, next, prev, buy, upgrade, confirm, cancel, primary, secondary, ad, quit";

    public static void Main()
    {
        // UTF-8 output, so the non-ASCII gun names and labels print correctly.
        Console.OutputEncoding = Encoding.UTF8;
        ShopScene scene = new ShopScene();
        // One frame runs before the first print, so every script's Update has acted on the loaded
        // scene.
        scene.Frame();
        Print(scene);

        string line;
        // Stops at end of input (ReadLine gives null) or on a line that trims to exactly "quit". A
        // line such as "quit now" goes on to the lookup and is reported as unknown.
        while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
        {
            // Empty entries are dropped, so "tap   3" gives ["tap", "3"], and a blank line gives
            // no words and is skipped without an echo.
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            Console.WriteLine("> " + line.Trim());
            int item = -1;
            // Rejects a tap with no number, a non-numeric number, or a number outside 0 to
            // childCount − 1. Such a tap is never passed to Tap, which would throw on a bad index.
            if (words[0] == "tap" && (words.Length < 2 || !int.TryParse(words[1], out item)
                || item < 0 || item >= scene.shop.ScrollContent.transform.childCount))
            {
                Console.WriteLine("tap needs a scroll item number from 0 to " + (scene.shop.ScrollContent.transform.childCount - 1));
                continue;
            }
            // Any other first word must be a command key. Extra words after a button command are
            // ignored.
            if (words[0] != "tap" && !scene.buttons.ContainsKey(words[0]))
            {
                Console.WriteLine("unknown command; the commands are: " + Commands);
                continue;
            }
            // A false result still lets the frame run and the state print.
            if (!(words[0] == "tap" ? scene.Tap(item) : scene.Press(words[0])))
            {
                Console.WriteLine("(that button is not on the screen or not interactable)");
            }
            scene.Frame();
            Print(scene);
        }
        // Unity writes the preferences when the application quits.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Prints the main-menu line first and stops there if the panel is closed. Otherwise it prints
    /// the labels, each scroll item, the active hints, the preview with its buttons, and then every
    /// open popup.
    /// </summary>
    private static void Print(ShopScene scene)
    {
        ShopManagerNew shop = scene.shop;
        Console.WriteLine("store button " + (shop.storeButton.interactable ? "interactable" : "locked")
            + " | tutorial " + shop.tutorialState + (scene.nextStepHint.activeSelf ? " | next step: " + Text(scene.nextStepHint) : ""));
        if (!shop.shopPanelObj.activeSelf)
        {
            Console.WriteLine("shop closed");
            return;
        }
        Console.WriteLine($"shop open | cash {shop.cashLabel.text} | medals {shop.medalLabel.text} | grenades {shop.grenadeLabel.text} | armor {shop.armorLabel.text}");
        for (int i = 0; i < shop.ScrollContent.transform.childCount; i++)
        {
            GameObject item = shop.ScrollContent.transform.GetChild(i).gameObject;
            WeaponScrollItem gun = item.GetComponent<WeaponScrollItem>();
            GrenadeScrollItem other = item.GetComponent<GrenadeScrollItem>();
            // A child with a WeaponScrollItem prints as a gun; a missing component converts to
            // false, so any other child prints as a grenade or armor item. "<- tap here" marks a
            // gun whose image Animator, the tutorial pointer, is enabled.
            Console.WriteLine(gun
                ? $"  [{i}] {gun.gunName.text} {gun.gunPrice.text} {Currency(gun.cashImage)} image {gun.gunImage.sprite?.name}"
                  + (gun.lockImage.activeSelf ? " locked" : "") + (gun.selectionBadge.activeSelf ? " " + gun.selectionText.text : "")
                  + (gun.gunImage.GetComponent<Animator>().enabled ? "  <- tap here" : "")
                : $"  [{i}] {other.itemName.text} {other.itemPrice.text} {Currency(other.cashImage)} image {other.itemImage.sprite.name}");
        }
        // The null slots in tutorialStateArrows are skipped by the arrow && test.
        foreach (GameObject shown in shop.firstPreviewObjectsToShow.Where(hint => hint.activeSelf)
                     .Concat(shop.tutorialStateArrows.Where(arrow => arrow && arrow.gameObject.activeSelf).Select(arrow => arrow.gameObject)))
        {
            Console.WriteLine("  hint: " + (Text(shown) ?? shown.name));
        }
        // activeInHierarchy also requires the Preview parent to be active, which it is not while
        // the tutorial hides it.
        if (shop.gunImage.gameObject.activeInHierarchy)
        {
            Console.WriteLine($"preview: {shop.gunName.text} | image {shop.gunImage.sprite?.name}"
                + (shop.gunGlow.gameObject.activeSelf ? " glow " + shop.gunGlow.sprite?.name : "")
                + " | level " + string.Concat(shop.weaponLevelImages.Select(pip => pip.activeSelf ? "■" : "□")));
            if (shop.statsPanel.activeSelf)
            {
                Console.WriteLine($"  damage {shop.damageSlider.fillAmount:0.00} | range {shop.rangeSlider.fillAmount:0.00} | accuracy {shop.accuracySlider.fillAmount:0.00}");
            }
            string buttons = "";
            if (shop.buyButton.activeSelf)
            {
                // The label reads "buy" while buyText is active, otherwise "upgrade". The single
                // "buy" button's Animator is the tutorial pointer added by ShopScene.
                buttons += $" [{(shop.buyText.activeSelf ? "buy" : "upgrade")} {shop.gunPrice.text} {Currency(shop.cashImage)}]"
                    + (scene.buttons["buy"][0].GetComponent<Animator>().enabled ? " <- tap here" : "");
            }
            if (shop.gAUpgradeButton.activeSelf)
            {
                buttons += $" [upgrade {shop.gAPrice.text} {Currency(shop.gAcashImage)}]";
            }
            // A slot is listed only if its button (the label's parent) is active. It is marked
            // selected when that button's Image sprite is shop.selectedImage.
            foreach (Text slot in new[] { shop.primaryText, shop.secondaryText }.Where(slot => slot.transform.parent.gameObject.activeSelf))
            {
                buttons += $" [{slot.text}" + (slot.transform.parent.GetComponent<Image>().sprite == shop.selectedImage ? " selected]" : "]");
            }
            Console.WriteLine("  buttons:" + buttons);
        }
        foreach (GameObject popup in new[] { shop.confirmPurchase, shop.confirmUpgrade, shop.notEnoughMedals }.Where(popup => popup.activeSelf))
        {
            Console.WriteLine("popup " + popup.name);
            if (popup == shop.confirmUpgrade)
            {
                Console.WriteLine($"  damage {shop.damageSliderPop.fillAmount:0.00} -> {shop.damageSliderPopUpgrade.fillAmount:0.00} (+{shop.damageNumUpgrade.text})"
                    + $" | range {shop.rangeSliderPop.fillAmount:0.00} -> {shop.rangeSliderPopUpgrade.fillAmount:0.00} (+{shop.rangeNumUpgrade.text})"
                    + $" | accuracy {shop.accuracySliderPop.fillAmount:0.00} -> {shop.accuracySliderPopUpgrade.fillAmount:0.00} (+{shop.accuracyNumUpgrade.text})");
            }
            // Each popup owns one cash and one medal ad button, so the parent test keeps only this
            // popup's pair.
            foreach (GameObject ad in shop.cashButtonsInPopup.Concat(shop.medalButtonsInPopup)
                         .Where(ad => ad.activeSelf && ad.transform.parent == popup.transform))
            {
                // An alpha below 1 is what this output reads as greyed out.
                Console.WriteLine($"  ad button: watch for +{Text(ad)} {(ad.name == "CashAd" ? "cash" : "medals")}"
                    + (ad.GetComponent<Image>().color.a < 1f ? " (greyed: no ad ready)" : ""));
            }
        }
    }

    private static string Currency(GameObject cashIcon)
    {
        // Only the cash icon is checked, so a pair with both icons hidden also prints "medals".
        return cashIcon.activeSelf ? "cash" : "medals";
    }

    private static string Text(GameObject shown)
    {
        // GetComponentInChildren also checks the object itself. When no Text is found this returns
        // null, and the hint line falls back to the object's name.
        return shown.GetComponentInChildren<Text>()?.text;
    }
}
