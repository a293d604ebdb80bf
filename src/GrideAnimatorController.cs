/*
 * Uses a frozen legacy Animation clip, "GrideAnimation", as a level selector: its time value is
 * the grid level. A level rise after the first 10 seconds of the scene opens the level-up panel.
 */
using UnityEngine;

public class GrideAnimatorController : ParentMono
{
    public static GrideAnimatorController Instance { get; private set; }

    Animation animation_;

    /// <summary>
    /// The last grid level set through SetGrideLevel, used to detect a rise in level.
    /// </summary>
    float currentTime;

    void Awake()
    {
        Instance = this;

        animation_ = GetComponent<Animation>();
        animation_.Play();

        // Speed 0 freezes the clip, so the time value alone decides which frame, and so which grid
        // layout, is shown.
        animation_["GrideAnimation"].speed = 0;
        animation_["GrideAnimation"].time = 1;

        currentTime = animation_["GrideAnimation"].time;
    }

    public void AddFreeTile()
    {
        // Advances one frame position without updating currentTime, so a later SetGrideLevel
        // compares against the last level it set itself.
        animation_["GrideAnimation"].time ++;
    }

    public void SetGrideLevel(int level)
    {
        animation_["GrideAnimation"].time = level;

        // Level-up shows only on an increase, for example 3 to 4, and not during the first 10 s
        // after load, so restoring the level at start stays silent.
        if(currentTime < animation_["GrideAnimation"].time  && Time.timeSinceLevelLoad > 10f)
        {
            PanelNavigator.Instansce.ShowThisPanel(EnumCollection.PanelType.levelUp);
        }

        currentTime = animation_["GrideAnimation"].time;


    }

    private void Update()
    {
        // The Space key adds a free tile directly.
        if (Input.GetKeyDown(KeyCode.Space))
        {
            AddFreeTile();
        }
    }
}
