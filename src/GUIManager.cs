/*
 * Plays the shop's three sound effects as one-shots on a single AudioSource. Awake stores the
 * component in Instance, so other scripts can call these methods without holding a reference.
 */
using UnityEngine;

public class GUIManager : MonoBehaviour
{
    public static GUIManager Instance { get; private set; }

    public AudioSource audioSource;
    public AudioClip buttonClickSound, gunBuySound, gunUpgradeSound;

    void Awake()
    {
        Instance = this;
    }

    public void ButtonClick()
    {
        audioSource.PlayOneShot(buttonClickSound);
    }

    public void GunBuy()
    {
        audioSource.PlayOneShot(gunBuySound);
    }

    public void GunUpgrade()
    {
        audioSource.PlayOneShot(gunUpgradeSound);
    }
}
