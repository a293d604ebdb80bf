/*
 * The share feature's state that the pause handling reads: whether the app went to the background
 * to share. ApplicationMethods clears it when the app comes back.
 */
using UnityEngine;

public class Shair : MonoBehaviour
{
    public static Shair Instance { get; private set; }

    public bool AppGoedToBGByShaire { get; private set; }

    void Awake()
    {
        Instance = this;
    }

    public void SetAppGoedToBGByShaireState(bool state)
    {
        AppGoedToBGByShaire = state;
    }
}
