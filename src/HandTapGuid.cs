/*
 * Blinks a hand hint on a five-second cycle for players up to level 2. Any tap hides it and
 * restarts the timer. Each time five seconds pass without a tap the hint toggles, and it turns on
 * only when no panel is open and the board has a free tile. Levels above 2 disable the object.
 */
using UnityEngine;

public class HandTapGuid : MonoBehaviour
{
    SpriteRenderer handSpriteRenderer;
    int playerTapCount;
    float timeToActive;
    // Start is called before the first frame update
    void Start()
    {
        handSpriteRenderer = GetComponent<SpriteRenderer>();

        if (int.Parse(LocalDB.playerLevel) > 2)
        {
            gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            //a time that player clicked
            handSpriteRenderer.enabled = false;
            timeToActive = Time.time;
        }

        // For example, a tap at 10 s hides the hint. At just past 15 s it is shown if no panel is
        // open and a tile is free, at 20 s it is hidden, at 25 s shown again, and each pass resets
        // the timer.
        if (Time.time > timeToActive+5)        
        {
            // The level is checked on every cycle as well as in Start.
            if (int.Parse(LocalDB.playerLevel) > 2)
            {
                gameObject.SetActive(false);
            }

            if (handSpriteRenderer.enabled)
            {
                handSpriteRenderer.enabled = false;
            }
            else
            {
                if (!PanelNavigator.Instansce.IsAnyPanelActive() && GrideManager.Instance.GameTotalFreeTiles() > 0)
                {
                    handSpriteRenderer.enabled = true;
                }
            }


            timeToActive = Time.time;
        }
    }


}
