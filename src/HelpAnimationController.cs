/*
 * Runs one tutorial panel: it shows the panel, steps through its pages and grants a one-time
 * reward. Progress is kept in PlayerPrefs under "HelpStep" plus id, as "Active" or
 * "WatchedRewarded". Start reads that value to decide whether the panel opens by itself, stays
 * hidden, or waits with its trigger button disabled. helpActivated marks the help active and opens
 * it after a delay. nextStep, previusStep and forceStep move between pages. closeHelp pays any
 * pending reward and then marks the help watched.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class HelpAnimationController : ParentMono
{
    [Header("Initilize Values")]
    public int activeLevel;
    public GameObject holder;
    public string id;

    [Header("Animation controllers")]
    public bool isAnimatedHelp;
    public Animator animator;
    /// <summary>
    /// Index of the last page; currentStep runs from 0 to steps, so a tutorial with steps = 2 has
    /// three pages.
    /// </summary>
    public int steps;
    public string stepParameter = "steper";
    public string[] stepName;
    /// <summary>
    /// Seconds autoStartHelp waits before it shows the holder.
    /// </summary>
    public float autoActiveDelay;

    [Header("Steps GameObjects Buttons")]
    public bool isStepByStep;
    public GameObject[] StepObjects;
    public Button[] stepButton;
    public Button[] relatedButton;
    int stepID;
    public Image[] stepsIcons;
    public GameObject[] stepsTexts;

    [Header("Target Button Controller")]
    public bool haveButton;
    public GameObject button;
    public Image Icon;
    public Sprite aciveButton;
    public Sprite deactiveButton;

    [Header("Animation navigate buttons")]
    public GameObject nextButton;
    public GameObject previusButton;

    [Header("Remind toturial setting")]
    public bool isHaveReminder;
    public int remindAfterRunTimes;
    public int minLevel;

    [Header("toturial Rewards")]
    [SerializeField] float rewardShowDelay;
    [SerializeField] GameObject rewardCalmButton;
    [SerializeField] bool haveReward;
    [SerializeField] double rewardValue;
    [SerializeField] bool coinsReward;
    [SerializeField] bool XPReward;
    [SerializeField] bool carBox;
    [SerializeField] Text rewardText;
    [SerializeField] Image rewardImage;
    [SerializeField] Sprite rewardIcon;
    [SerializeField] ParticleSystem rewardEffect;

    [Header("toturial Rewards")]
    [SerializeField] GameObject activeButtonEffect;
    [SerializeField] Animator activeButtonAnimator;


    /// <summary>
    /// Current page index, set to 0 whenever the help is opened or reset.
    /// </summary>
    int currentStep;


    private void Start()
    {

        // Reward label and icon are filled in up front, so the claim button already shows the
        // amount when it appears.
        if (haveReward) {
            Debug.Log("===>>>>>>>>>>>>>>> Have reward" + gameObject.name + DoubleToSimple(rewardValue));
            rewardText.text = DoubleToSimple(rewardValue);
            rewardImage.sprite = rewardIcon;
        }
      
        if (isAnimatedHelp)
        {
            if(animator == null)
            {
                animator = gameObject.GetComponent<Animator>();
            }

            // If no Animator can be found, Start stops here, so the saved state is never read and
            // the trigger button keeps its scene state.
            if (animator == null)
            {
                return;
            }
        }

        Debug.Log("******************************" + PlayerPrefs.GetString("HelpStep" + id));

        
        if (PlayerPrefs.GetString("HelpStep" + id) == "WatchedRewarded")
        {
                holder.SetActive(false);
                Debug.Log("HelpStep" + id + " WatchedRewarded");
                ButtonsController(true);
                Destroy(activeButtonEffect, 0);
           
            return;
        }
        // Help that was activated but never closed opens again on the next load, so the player
        // cannot skip it by restarting.
        if (PlayerPrefs.GetString("HelpStep" + id ) == "Active" )
        {
            Debug.Log("HelpStep" + id+" Active");
            Destroy(activeButtonEffect, 0);
            StartCoroutine(autoStartHelp(autoActiveDelay)); 
            ButtonsController(true);
        }else if (int.Parse(LocalDB.playerLevel) >= activeLevel)
        {
            PlayerPrefs.SetString("HelpStep" + id, "WatchedRewarded");
            holder.SetActive(false);
            Debug.Log("HelpStep" + id + " WatchedRewarded");
            ButtonsController(true);
        }
        else
        {
            ButtonsController(false);
        }
    }

   
    /// <summary>
    /// Moves forward one page. Icons up to and including the new page turn green, and only the new
    /// page's text is shown. Because stepsTexts is indexed with stepsIcons' indices, it must be at
    /// least as long. Example with steps = 3: going from 2 to 3 hides the next button and schedules
    /// the reward button.
    /// </summary>
    public void nextStep()
    {
        if (isAnimatedHelp)
        {
            if (animator == null)
            {
                return;
            }
        }

        currentStep++;
        if (currentStep >= steps & nextButton != null)
        {
            nextButton.SetActive(false);
        }

        if (previusButton != null)
        {
            previusButton.SetActive(true);
        }

        if (isAnimatedHelp)
        {
            // The bounds check lets the final step have no clip; the index can reach steps, which
            // may equal stepName.Length.
            if(currentStep < stepName.Length)
            {
                animator.Play(stepName[currentStep]);
            }
           
        }

        //steps icons controller
        for (int i = 0; i < stepsIcons.Length; i++)
        {
            if (stepsIcons[i] != null)
            {
                if (i <= currentStep)
                {
                    stepsIcons[i].color = Color.green;
                }else
                {
                    stepsIcons[i].color =Color.white ;
                }
            }

            if (stepsTexts[i] != null)
            {
                if (i == currentStep)
                {
                    stepsTexts[i].SetActive(true);
                }
                else
                {
                    stepsTexts[i].SetActive(false);
                }
            }

        }


        // The reward is offered only on reaching the exact last page, and only if it has not been
        // paid before.
        if(currentStep == steps)
        {
            if (PlayerPrefs.GetString("HelpStep" + id) != "WatchedRewarded" && haveReward)
            {
                StartCoroutine(showRewardCalpButtonTimed(rewardShowDelay));
            }
        }
    }

    IEnumerator showRewardCalpButtonTimed(float delay)
    {
        yield return new WaitForSeconds(delay);
       
            rewardCalmButton.SetActive(true);
        
    }

    /// <summary>
    /// Moves back one page. The clip is played without a bounds check, so stepName must have an
    /// entry for every reachable page.
    /// </summary>
    public void previusStep()
    {
        if (isAnimatedHelp)
        {
            if (animator == null)
            {
                return;
            }
        }

        currentStep--;
        if (currentStep <= 0 & previusButton != null)
        {
            previusButton.SetActive(false);
        }

        if (nextButton != null)
        {
            nextButton.SetActive(true);
        }

        if (isAnimatedHelp)
        {
            animator.Play(stepName[currentStep]);
        }
       
    }

    /// <summary>
    /// Jumps straight to a page. Values outside 0 to steps are ignored, and the navigation buttons
    /// are only switched on here, never off.
    /// </summary>
    public void forceStep(int step)
    {
        if (isAnimatedHelp)
        {
            if (animator == null)
            {
                return;
            }
        }


        if (step < 0 || step > steps)
        {
            return;
        }

        currentStep = step;
        if (currentStep > 0 & previusButton != null)
        {
            previusButton.SetActive(true);
        }

        if (currentStep < steps & nextButton != null)
        {
            nextButton.SetActive(true);
        }


        if (isAnimatedHelp)
        {
            animator.Play(stepName[currentStep]);
        }
    }
   
    /// <summary>
    /// Reopens the help from page 0 for replay. All icons are reset to white, but the page texts
    /// are left as they were.
    /// </summary>
    public void showHelpAgain()
    {
        currentStep = 0;
        for(int i = 0; i < stepsIcons.Length; i++)
        {
            stepsIcons[i].color = Color.white;
        }

        holder.SetActive(true);
        if (isAnimatedHelp)
        {
            animator.Play(stepName[currentStep]);
        }

      

       if (previusButton != null)
        {
            previusButton.SetActive(false);
        }

        
        if (currentStep < steps & nextButton != null)
        {
            nextButton.SetActive(true);
        }
    }

    /// <summary>
    /// calmReward must run before watched: watched stores "WatchedRewarded", and calmReward only
    /// pays when that value is not yet stored.
    /// </summary>
    public void closeHelp()
    {
      

        calmReward();
        watched();

       
        if (isAnimatedHelp)
        {
            if (animator == null)
            {
                return;
            }
        }

    }
    /// <summary>
    /// Writing the same value twice is harmless, so this can also be called from calmReward.
    /// </summary>
    public void watched()
    {
        PlayerPrefs.SetString("HelpStep" + id, "WatchedRewarded");
        ButtonsController(true);
        setToturialWtachRun();
    }
    /// <summary>
    /// Counts "Watched", "Active" and "WatchedRewarded" as seen. A missing key or any other value
    /// means not seen.
    /// </summary>
    public bool isWatched()
    {
        if (PlayerPrefs.HasKey("HelpStep" + id))
        {
            string value = PlayerPrefs.GetString("HelpStep" + id);
            if (value == "Watched" || value == "Active" || value == "WatchedRewarded")
            {
                return true;
            }
            else
            {

                return false;
            }
        }
        else
        {
            return false;
        }
    }
    
    /// <summary>
    /// The highlight effect and the button Animator are each destroyed 10 seconds after being
    /// enabled, so the attention cue plays only once per activation.
    /// </summary>
    public void helpActivated()
    {
        Debug.Log("HELP ACTIVATED = "+activeLevel);
        PlayerPrefs.SetString("HelpStep" + id, "Active");
        if (activeButtonEffect != null )
        {
            activeButtonEffect.SetActive(true);
            Destroy(activeButtonEffect, 10);
        }
        if (activeButtonAnimator != null)
        {
            activeButtonAnimator.enabled = true;
            Destroy(activeButtonAnimator, 10);
        }

        StartCoroutine(autoStartHelp(autoActiveDelay));
        ButtonsController(true);
    }

    /// <summary>
    /// Does nothing when NewHelpSystem reports the help skipped. A single-page help (steps = 0)
    /// hides the next button and schedules the reward right away, before the delay.
    /// </summary>
    IEnumerator autoStartHelp(float delay)
    {
        if (!NewHelpSystem.instance.isSkiped)
        {
            if (steps == 0)
            {
                if (nextButton != null)
                {
                    nextButton.SetActive(false);
                }

                if (PlayerPrefs.GetString("HelpStep" + id) != "WatchedRewarded" )
                {
                    if (haveReward)
                    {
                        StartCoroutine(showRewardCalpButtonTimed(rewardShowDelay));
                    }
                }
            }

            // Resets pages and buttons before the wait, so the holder never appears showing a
            // previous run's state.
            resetTutorial();
            yield return new WaitForSeconds(delay);
            Debug.Log("HELP ACTIVATED autoStartHelp = " + activeLevel);
            holder.SetActive(true);

            currentStep = 0;
            if (isAnimatedHelp)
            {
                animator.Play(stepName[currentStep]);
            }


            if (previusButton != null)
            {
                previusButton.SetActive(false);
            }


        }
        else
        {
            yield return new WaitForSeconds(0);
        }
        

    }
    /// <summary>
    /// Enables or disables the trigger button and swaps its icon sprite to match. It only acts when
    /// haveButton is set and the object has a Button component.
    /// </summary>
    void ButtonsController(bool state)
    {
    

        if (state)
        {
            if (haveButton && button != null) {              
                if (button.GetComponent<Button>() != null)
                {
                    button.GetComponent<Button>().interactable = true;
                    if (Icon != null)
                    {
                        Icon.sprite = aciveButton;
                    }
                }
            }
           
            

        }
        else
        {
            if (haveButton && button != null)
            {
                if (button.GetComponent<Button>() != null)
                {
                    button.GetComponent<Button>().interactable = false;
                    if (Icon != null)
                    {
                        Icon.sprite = deactiveButton;
                    }
                }
            }

        }
    }


    public void setToturialWtachRun()
    {

        // Stores the current run count from NewHelpSystem under a key per tutorial, recording when
        // this help was watched.
        PlayerPrefs.SetInt("ToturialWatchRun-" + id, NewHelpSystem.instance.getRunTimes());
     }

    public void calmReward()
    {
      
        if (PlayerPrefs.GetString("HelpStep" + id) != "WatchedRewarded" && haveReward)
        {
            Debug.Log("=============== calm reward called " + gameObject.name+ PlayerPrefs.GetString("HelpStep" + id));
            RewardsController();
            watched();
        }

    }

    /// <summary>
    /// Coins are paid only when just coinsReward is set, and XP only when just XPReward is set. If
    /// both or neither are set, nothing is granted. The XP amount is parsed as an int from
    /// rewardValue's string form.
    /// </summary>
    void RewardsController()
    {
        if(coinsReward && ! XPReward)
        {

            LocalDB.AddToPlayerTotalCoin(rewardValue);
            Debug.Log("=============== calm reward coin added ");
            if (rewardEffect != null)
            {
                rewardEffect.Play();
            }
          
        }else if(!coinsReward && XPReward)
        {
            LocalDB.AddPlayerMerge(int.Parse(rewardValue.ToString()));
            if (rewardEffect != null)
            {
                rewardEffect.Play();
            }


        }
        else
        {

        }
    }

    /// <summary>
    /// Icon 0 is left as it is, since the loop starts at 1. Text 0 is shown and every other text is
    /// hidden.
    /// </summary>
    void resetTutorial()
    {
        currentStep =0;
        if (nextButton != null)
        {
            nextButton.SetActive(true);
        }
        
        for (int i = 1; i < stepsIcons.Length; i++)
        {
            stepsIcons[i].color = Color.white;
        }

        if (stepsTexts.Length > 0)
        {
            stepsTexts[0].SetActive(true);
        }
        for (int i = 1; i < stepsTexts.Length; i++)
        {

            stepsTexts[i].SetActive(false);
        }
    }

}
