/*
 * Singleton panel that announces a newly reached level. It shows that level's car sprite and
 * localized name, plays a sound effect and flags the new item through newCarCalmed.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewDiscoverPanel : MonoBehaviour
{
    public static NewDiscoverPanel Instance { get; private set; }


    private void Awake()
    {
        Instance = this;
    }

    public Text text;
    public Image image;
    public GameObject parent;

    public LocalText newElemanLevel;

    public void SetInfo(int level)
    {
        // Covers a call that arrives before this object's Awake has set Instance.
        if (Instance == null)
        {
            Instance = this;
        }
        image.sprite = GameContent.Instance.ReturnCarSprite(level);
        newElemanLevel.SetDirectText(EnumCollection.GameText.None, Localization.Instance.ElemanName(level));
        parent.SetActive(true);

        AudioPlayer.Instance.PlayThisSoundEffect(5);

        newCarCalmed.instance.newCarAdded(level);
    }

}
