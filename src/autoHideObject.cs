/*
 * Deactivates its GameObject diactiveTimer seconds after each enable. Deactivating stops the
 * pending coroutine, so re-enabling restarts the countdown.
 */
using System.Collections;
using UnityEngine;

public class autoHideObject : MonoBehaviour
{
    public float diactiveTimer = 3f;

    private void OnEnable()
    {
        StartCoroutine(autoDisable());
    }
    IEnumerator autoDisable()
    {
        yield return new WaitForSeconds(diactiveTimer);
        gameObject.SetActive(false);
    }
}
