/*
 * Rebuilds a message list. Each overload clears the children under parent, instantiates one
 * instantiateObject per message, places it under parent, writes its text through LocalText and
 * then shows panel. The enum overloads translate through Localization, while the string overload
 * shows the strings as given.
 */
using System.Collections.Generic;
using UnityEngine;

public class MassagePanel : ParentMono
{
    public static MassagePanel Instance { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    public GameObject instantiateObject;
    public Transform parent;
    public GameObject panel;

    public void ShowTheseMassages(List<EnumCollection.GameText> MassageList)
    {

        // destroy all
        for (int i = 0; i < parent.childCount; i++)
        {
            Destroy(parent.GetChild(i).gameObject);
        }


        for (int i = 0; i < MassageList.Count; i++)
        {
            var tmp = Instantiate(instantiateObject);
            var tmp_tr = tmp.transform;
            tmp_tr.SetParent(parent);
            // Places the item at the parent's world position; the next line resets its scale after
            // reparenting.
            tmp_tr.position = tmp_tr.parent.position;
            tmp_tr.localScale = Vector3.one;
            // Storing GameText.None means the item's deferred Init sees None, neither subscribes
            // nor looks up, and keeps this already translated text across language changes.
            tmp_tr.GetComponent<LocalText>().SetDirectText(EnumCollection.GameText.None, Localization.Instance.ReturnDescription(MassageList[i]));
        }

        panel.SetActive(true);


    }
    public void ShowTheseMassages(EnumCollection.GameText error)
    {
        // destroy all
        for (int i = 0; i < parent.childCount; i++)
        {
            Destroy(parent.GetChild(i).gameObject);
        }


        var tmp = Instantiate(instantiateObject);
        var tmp_tr = tmp.transform;
        tmp.transform.SetParent(parent);
        tmp_tr.position = tmp_tr.parent.position;
        tmp.transform.localScale = Vector3.one;
        tmp_tr.GetComponent<LocalText>().SetDirectText(EnumCollection.GameText.None, Localization.Instance.ReturnDescription(error));


        panel.SetActive(true);


    }

    public void ShowTheseMassages(string[] errors)
    {
        // destroy all
        for (int i = 0; i < parent.childCount; i++)
        {
            Destroy(parent.GetChild(i).gameObject);
        }


        for (int i = 0; i < errors.Length; i++)
        {
            var tmp = Instantiate(instantiateObject);
            var tmp_tr = tmp.transform;
            tmp.transform.SetParent(parent);
            tmp_tr.position = tmp_tr.parent.position;
            tmp.transform.localScale = Vector3.one;
            // Raw strings go straight to the item without a Localization lookup.
            tmp_tr.GetComponent<LocalText>().SetDirectText(EnumCollection.GameText.None, errors[i]);

        }
        panel.SetActive(true);
    }
}
