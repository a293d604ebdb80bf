/*
 * Controls the groups panel's three tabs. On enable it first uploads player info and waits for the
 * result; if the upload fails the panel closes. If it succeeds, the panel picks the leaderboard
 * tab when the player has no group or the my-groups tab when they do, and shows that tab's object.
 * Toggle indexes 0, 1 and 2 map to the leaderboard, top groups and my groups.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GroupsPanel : ParentMono
{
    public GameObject leadeboardObject;
    public GameObject topGroupsObject;
    public GameObject myGroupsObject;

    public Toggle[] AllToggles;

    private void OnEnable()
    {
        
        StartCoroutine(CheckNetAndGoOn());
        
    }

    private void Update()
    {
        // Back while loading is active closes the panel and stops both this panel's coroutines and
        // the server calls.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (MainLoading.Instance.IsLoadingActive())
            {
                ApplicationMethods.Instance.ClosePanelByBack();
                StopAllCoroutines();
                ServerCommunications.Instanse.StopAllCoroutines();
            }

        }
    }

    IEnumerator CheckNetAndGoOn()
    {
        bool SetScoreResult = false;
        // Waits for the upload to finish; the callback writes its success flag before the check
        // below.
        yield return StartCoroutine(ServerCommunications.Instanse.SetPlayerGameInfo((value) => { SetScoreResult = value; }, true));

        if (!SetScoreResult)
        {
            PanelNavigator.Instansce.JustCloseThisPanel(EnumCollection.PanelType.GroupsPanel);
            yield break;
        }

        // An empty group name selects the leaderboard tab (0); otherwise the my-groups tab (2) is
        // selected.
        if (string.IsNullOrEmpty(LocalDB.myGroupName))
        {
            EnableThisToggle(0);

            Debug.Log("AAAA-10");
        }
        
        else
        {
            EnableThisToggle(2);
        }
        
        ActiveThisParent();
    }

    private void OnDisable()
    {
        DisabelAll();
    }

    /// <summary>
    /// Reads the active toggle before hiding everything, then shows only the object that matches
    /// it.
    /// </summary>
    public void ActiveThisParent()
    {
        int isOn = WhichToggleIsActive();
        print(isOn);
        DisabelAll();

        switch (isOn)
        {
            case 0:
                {

                    leadeboardObject.SetActive(true);

                    break;
                }

            case 1:
                {

                    topGroupsObject.SetActive(true);

                    break;
                }

            case 2:
                {
                    myGroupsObject.SetActive(true);

                    break;
                }
        }
    }

    void DisabelAll()
    {
        leadeboardObject.SetActive(false);
        topGroupsObject.SetActive(false);
        myGroupsObject.SetActive(false);
    }

    void EnableThisToggle(int index)
    {
        for (int i = 0; i < AllToggles.Length; i++)
        {
            if (i == index)
            {
                AllToggles[i].isOn = true;

                continue;
            }

            AllToggles[i].isOn = false;
        }
    }

    /// <summary>
    /// Returns the index of the first toggle that is on, or 0 when none is on.
    /// </summary>
    int WhichToggleIsActive()
    {
        for (int i = 0; i < AllToggles.Length; i++)
        {
            if (AllToggles[i].isOn)
                return i;
        }

        return 0;
    }
}
