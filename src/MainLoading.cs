/*
 * Singleton that shows or hides a loading overlay by toggling LoadingParent, plus a coroutine that
 * hides it after a delay.
 */
using System.Collections;
using UnityEngine;

public class MainLoading : ParentMono
{
    public static MainLoading Instance { get; private set; }
    public bool WorkOnEnable;
    public GameObject LoadingParent;

    private void Awake()
    {
        Instance = this;
    }
    void Start()
    {
    }
    public void Show()
    {
        if (LoadingParent != null)
        {
            LoadingParent.SetActive(true);
        }
    }
    public void Hide()
    {
        if (LoadingParent != null)
        {
            LoadingParent.SetActive(false);
        }
    }
    public bool IsLoadingActive()
    {
        // Unlike Show and Hide, this does not check LoadingParent for null.
        return LoadingParent.activeSelf ? true : false;
    }

    /// <summary>
    /// Must be run with StartCoroutine; after time seconds it hides the overlay through Instance,
    /// the most recently awoken instance.
    /// </summary>
    public IEnumerator autoDisable(int time)
    {
        yield return new WaitForSeconds(time);
        MainLoading.Instance.Hide();
    }
}
