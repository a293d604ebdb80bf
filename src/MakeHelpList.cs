/*
 * Lets the player pick which element to ask the group for help with. The default choice is the
 * highest discovered level minus three. Opening the scroll view builds one button per level from
 * that value down to 1, and picking a button updates the selected sprite and closes the list.
 * SendHelpRequest passes the current choice to MyGroup.
 */
using UnityEngine;
using UnityEngine.UI;

public class MakeHelpList : ParentMono
{

    public GameObject requestEleman;
    public Transform conterntParent;
    public Transform ScrollView;
    public Image selectedButton;
    int selectedRequestEleman;
    // Use this for initialization
    void OnEnable()
    {
        selectedRequestEleman = LocalDB.MaxDiscoveredElemanLevel() - 3;
        selectedButton.sprite = GameContent.Instance.ReturnCarSprite(selectedRequestEleman);
        DestroyScrollElemans();
        ScrollView.gameObject.SetActive(false);
    }

    private void OnDisable()
    {
        DestroyScrollElemans();
        ScrollView.gameObject.SetActive(false);
    }
    public void MakeScrollViewClicked()
    {
        if(ScrollView.gameObject.activeSelf)
        {
            DestroyScrollElemans();
            ScrollView.gameObject.SetActive(false);
        }
        else
        {
            ScrollView.gameObject.SetActive(true);
            MakeList();
        }
        
    }
    void MakeList()
    {
        DestroyScrollElemans();
        var maxLevel = LocalDB.MaxDiscoveredElemanLevel() - 3;
        selectedButton.sprite = GameContent.Instance.ReturnCarSprite(maxLevel);
        // With a highest discovered level of 7, maxLevel is 4 and buttons 4, 3, 2 and 1 are made
        // in that order; at 3 or below, no buttons are made.
        for (int i = maxLevel; i >= 1; i--)
        {
            var newItem = Instantiate(requestEleman);
            newItem.transform.SetParent(conterntParent);
            newItem.transform.localScale = Vector3.one;
            // Copies i so each listener passes its own level; a lambda capturing i would see the
            // loop's final value.
            int temp = i;
            newItem.GetComponent<Button>().onClick.AddListener(() => { RequestElemanSelected(temp); });
            newItem.GetComponent<Image>().sprite = GameContent.Instance.ReturnCarSprite(i);
        }

    }
    void RequestElemanSelected(int index)
    {
        selectedRequestEleman = index;
        selectedButton.sprite = GameContent.Instance.ReturnCarSprite(selectedRequestEleman);
        ScrollView.gameObject.SetActive(false);
        print("this item clicked " + index); 
    }
    public void SendHelpRequest()
    {
        MyGroup.Instance.CallRequestHelp(selectedRequestEleman);
    }

    public void DestroyScrollElemans()
    {
        for (int i = 0; i < conterntParent.childCount; i++)
        {
            conterntParent.GetChild(i).GetComponent<Button>().onClick.RemoveAllListeners();
            // Destroy waits until the end of the frame, so childCount stays fixed and this loop
            // reaches every child.
            Destroy(conterntParent.GetChild(i).gameObject);
        }
    }

}
