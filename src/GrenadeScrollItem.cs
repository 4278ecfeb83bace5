/*
 * Fills one grenade or armor scroll item with its picture, name and price text. The cash icon
 * shows only when the currency is "soft"; any other value, "hard" included, shows the medal icon
 * instead.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>The scroll item of the grenade and of the armor.</summary>
public class GrenadeScrollItem : MonoBehaviour
{
    public Image itemImage;
    public Text itemName, itemPrice;
    public GameObject cashImage, medalImage;

    public void AssignItemProperties(Sprite sprite, string name, string price, string currency)
    {
        itemImage.sprite = sprite;
        itemName.text = name;
        itemPrice.text = price;
        cashImage.SetActive(currency == "soft");
        medalImage.SetActive(currency != "soft");
    }
}
