/*
 * Plays an entry clip and an exit clip on an Animator, optionally playing the entry clip each time
 * the object is enabled. After the exit clip, it waits delayTime seconds and then hides and/or
 * destroys root, which defaults to this object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class InOutAnimationControl : MonoBehaviour
{

    [Header("Initilize settings")]
    public Animator animator;
    public bool autoPlayOnActive;
    [Header("After out setting ( close effect ) ")]
    public bool hideAfterOut;
    public bool destroyAfterOut;
    public GameObject root;
    public float delayTime;
    public string inClipName = "in";
    public string outClipName = "out";

    void Start()
    {
        // The default only matters for DelayedAction, which is the sole user of root.
        if (root == null)
        {
            root = this.gameObject;
        }
    }


   
    private void OnEnable()
    {
        if (autoPlayOnActive)
        {
            InEffect();
        }
    }
    public void InEffect()
    {
        animator.Play(inClipName);
    }

    public void OutEffect()
    {
        animator.Play(outClipName);
        if(hideAfterOut || destroyAfterOut)
        {
            // The wait is not tied to the clip's length, so delayTime should be at least as long
            // as the exit animation.
            StartCoroutine(DelayedAction(delayTime));
        }
    }




    IEnumerator DelayedAction(float waithTime)
    {

        yield return new WaitForSeconds(waithTime);
        if (hideAfterOut)
        {
            root.SetActive(false);
        }
        if (destroyAfterOut)
        {
            Destroy(root);
        }

    }
}
