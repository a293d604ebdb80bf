/*
 * The scene's art holder: the car sprites by level, the avatars, the group icons, the in-app icons
 * (indexed by inAppType) and the two fonts. A number outside a list (a level below 0, an id the server
 * sends that the game has no art for) gives no sprite.
 */
using UnityEngine;

public class GameContent : MonoBehaviour
{
    public static GameContent Instance { get; private set; }

    public Sprite[] carSprites;
    public Sprite[] avatars;
    public Sprite[] groupIcons;
    public Sprite[] inAppIcons;
    public Font persianFont;
    public Font OtherLanguageFont;

    void Awake()
    {
        Instance = this;
    }

    public Sprite ReturnCarSprite(int level) { return Pick(carSprites, level); }

    public Sprite ReturnThisAvatar(int avatarIndex) { return Pick(avatars, avatarIndex); }

    public Sprite ReturnGroupIcon(int iconIndex) { return Pick(groupIcons, iconIndex); }

    public Sprite ReturnInAppIcon(EnumCollection.inAppType type) { return Pick(inAppIcons, (int)type); }

    Sprite Pick(Sprite[] list, int index)
    {
        return list != null && index >= 0 && index < list.Length ? list[index] : null;
    }
}
