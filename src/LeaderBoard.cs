/*
 * Shows the top-scores board when enabled. It clears old rows, sends the player's game info and,
 * only if that succeeds, fetches the top scores. MakeList then builds one row per entry,
 * highlights every row whose nickname equals the local username, and inserts a gap object after
 * the tenth row when the list is longer. Escape during loading closes the panel and stops
 * coroutines here and in ServerCommunications.
 */
using SimpleJSON;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LeaderBoard : MonoBehaviour
{
    public Transform conterntParent;
    public GameObject LeaderBoardObjects;
    public GameObject LeaderBoardGap;
    /// <summary>
    /// Sets the content's world y to 0 before reloading.
    /// </summary>
    private void OnEnable()
    {
        //return scroll on upside
        Vector3 pos = conterntParent.position;
        pos.y = 0;
        conterntParent.position = pos;

        //delete all exist button on board
        for (int i = 0; i < conterntParent.childCount; i++)
        {
            Destroy(conterntParent.GetChild(i).gameObject);
        }
        CallGetTopScores();
    }


    public void CallGetTopScores()
    {
        StartCoroutine(GetTopScores());
    }

    IEnumerator GetTopScores()
    {

        // A failed send leaves the board empty, because the scores request is never made.
        bool SetScoreResult = false;
        yield return StartCoroutine(ServerCommunications.Instanse.SetPlayerGameInfo((bool value) => { SetScoreResult = value; }));
        if (!SetScoreResult)
        {
            yield break;
        }
        string result = string.Empty;
        yield return StartCoroutine(ServerCommunications.Instanse.GetTopScores(delegate (string value) {

            result = value;
        }));
        if (!string.IsNullOrEmpty(result))
        {
            print(result);

            // Parse or row errors are only logged; rows already built stay on the board.
            try
            {
                Debug.Log("XXX ________________________________________>>>" + result);
                JSONNode topScoreNode = JSON.Parse(result);

                MakeList(topScoreNode);
            }
            catch (System.Exception e)
            {
                print(e.Message);
            }
        }
    }

    private void MakeList(JSONNode topScoreNode)
    {
        // Every row whose nickname equals this username is highlighted, so duplicate names are all
        // marked.
        string myName = LocalDB.Username;

        //delete all exist button on board
        for (int i = 0; i < conterntParent.childCount; i++)
        {
            Destroy(conterntParent.GetChild(i).gameObject);
        }

        // MakeList clears the rows again before building, so rows from an earlier fill are
        // removed.
        for (int i = 0; i < topScoreNode.Count; i++)
        {
            GameObject g = Instantiate(LeaderBoardObjects) as GameObject;
            Transform tr = g.transform;

            tr.SetParent(conterntParent);
            tr.position = conterntParent.position;
            tr.transform.localScale = Vector3.one;

            int elemanCurrentLevel = LocalDB.ReturnShopElemanLevel(i);
            TopScoreMember topScoreObj = tr.GetComponent<TopScoreMember>();

            // i is the zero-based position in the server list.
            topScoreObj.SetInfo(topScoreNode[i], i);


            if (topScoreNode[i]["nickname"] == myName)
            {
                topScoreObj.thisItemIsMe();
            }

            //place and instantiate gap for low level players
            if (i == 9 && topScoreNode.Count > 10)
            {
                // Runs after the tenth row (i == 9) only when the list has more than ten entries.
                // For example, 12 entries give ten rows, the gap and two rows, while exactly 10
                // entries give no gap.
                g = Instantiate(LeaderBoardGap) as GameObject;
                tr = g.transform;

                tr.SetParent(conterntParent);
                tr.position = conterntParent.position;
                tr.transform.localScale = Vector3.one;
            }


        }
    }

    /// <summary>
    /// Escape is handled only while the loading screen is active.
    /// </summary>
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape) && MainLoading.Instance.IsLoadingActive())
        {
            ApplicationMethods.Instance.ClosePanelByBack();
            StopAllCoroutines();
            ServerCommunications.Instanse.StopAllCoroutines();
        }
    }
}
