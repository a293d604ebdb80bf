/*
 * Sets the tap button and shop icons to match the base item level read from LocalDB. Levels 0 to 4
 * pick one of the five sprite arrays, level1 to level5. The icon is at index 1 of each array and
 * the shop sprite at index 0. One static instance is kept, and Awake refreshes both icon images as
 * soon as the object loads.
 */
using UnityEngine;
using UnityEngine.UI;

public class tapButtonUpdater : MonoBehaviour
{
    public Image iconPlace1;
    public Image iconPlace2;
    public Sprite[] level1; //0 shop and 1 icon
    public Sprite[] level2;
    public Sprite[] level3;
    public Sprite[] level4;
    public Sprite[] level5;

    public static tapButtonUpdater instance;
    

    /// <summary>
    /// Unity defers Destroy until the end of the frame, so a duplicate still reaches
    /// updateButtonIcon below.
    /// </summary>
    void Awake ()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
        updateButtonIcon ();
    }

    /// <summary>
    /// Puts the same icon into both images. Level 3, for example, gives level4[1]. For any level
    /// outside 0 to 4, the images keep their current sprites.
    /// </summary>
    public void updateButtonIcon ()
    {
        int lvl = LocalDB.ReturnBaseElemanInsideNormalBoxes ();
        print ("base eleman level is: " + lvl);
        //if base eleman level is 0
        if (lvl == 0) {

            // sprite degistir

            iconPlace1.sprite = level1 [1];
            iconPlace2.sprite = level1 [1];
        }

        if (lvl == 1) {

            // sprite degistir

            iconPlace1.sprite = level2 [1];
            iconPlace2.sprite = level2 [1];

        }

        if (lvl == 2) {

            // sprite degistir

            iconPlace1.sprite = level3 [1];
            iconPlace2.sprite = level3 [1];

        }

        if (lvl == 3) {

            // sprite degistir

            iconPlace1.sprite = level4 [1];
            iconPlace2.sprite = level4 [1];

        }

        if (lvl == 4) {

            // sprite degistir

            iconPlace1.sprite = level5 [1];
            iconPlace2.sprite = level5 [1];

        }

    }

    /// <summary>
    /// Uses the same level-to-array mapping as updateButtonIcon. Unlike that method, it returns
    /// level1[1] for any level outside 0 to 4.
    /// </summary>
    public Sprite getCurrentIcon ()
    {
        int lvl = LocalDB.ReturnBaseElemanInsideNormalBoxes ();

        if (lvl == 0) {

            return level1 [1];
        }

        if (lvl == 1) {

            return level2 [1];

        }

        if (lvl == 2) {

          return  level3 [1];

        }

        if (lvl == 3) {


            return level4 [1];

        }

        if (lvl == 4) {

           return level5 [1];

        }

        return level1 [1];
    }

    /// <summary>
    /// Returns the next level's shop sprite, so level 0 gives level2[0] and level 2 gives
    /// level4[0].
    /// </summary>
    public Sprite getCurrentIconForShop()
    {
        int lvl = LocalDB.ReturnBaseElemanInsideNormalBoxes();

        if (lvl == 0)
        {

            return level2[0];
        }

        if (lvl == 1)
        {


            return level3[0];

        }

        if (lvl == 2)
        {

            return level4[0];

        }

        if (lvl == 3)
        {


            return level5[0];

        }

        // Level 4 has no higher array, so it also returns level5[0].
        if (lvl == 4)
        {

            return level5[0];

        }

        // Any level outside 0 to 4 falls back to the first shop sprite.
        return level1[0];
    }

}
