/*
 * Turns off the Unity logger when its object awakes, muting Debug.Log output across the game.
 */
using UnityEngine;

public class MyDebug : MonoBehaviour
{
    private void Awake()
    {
        Debug.unityLogger.logEnabled = false;
    }
}
