/*
 * Desynchronizes grid-platform animations by giving each Animator a random playback speed and
 * keeping it disabled for a random delay before it starts.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GridPlatformAnimationController : MonoBehaviour
{

    public Animator animator;

    /// <summary>
    /// Both vectors are (min, max) ranges for Random.Range; x is the lower bound and y is the upper
    /// bound.
    /// </summary>
    public Vector2 animSpeedRange;
    public Vector2 delayRange;
    
    private void Start()
    {
        if (animator == null)
        {
            animator = GetComponent<Animator>();
        }

        // With no Animator assigned or found on the object, the component does nothing.
        if (animator == null)
        {
            return;
        }
        
        float animSpeed = Random.Range(animSpeedRange.x, animSpeedRange.y);
        float delay = Random.Range(delayRange.x, delayRange.y);

        animator.speed = animSpeed;
        // The Animator stays off until delayHandeler turns it on after the random delay.
        animator.enabled = false;

        StartCoroutine(delayHandeler(delay));
    }
    
   
    IEnumerator delayHandeler(float yieldTime)
    {
        yield return new WaitForSeconds(yieldTime);
        animator.enabled = true;
    }
}
