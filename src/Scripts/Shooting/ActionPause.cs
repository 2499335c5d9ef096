/*
 * Pauses animation by disabling every Animator on this object and its active children, then later
 * restores each one's previous enabled flag. Pause snapshots the Animators into pauseAnimatorArray
 * and UnPause reads that snapshot back, so UnPause only has an effect after a Pause.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ActionPause : MonoBehaviour, IPausable
{
    [Serializable]
    public class PauseAnimator
    {
        public float prevTime;
        public bool prevEnabled;
        public Animator animator;
    }


    public bool callPause { get; private set; }
    public PauseAnimator[] pauseAnimatorArray;


    // Update is called once per frame
    void Update()
    {
    }

    public void Pause()
    {
        _Pause();
    }

    public void UnPause()
    {
        _UnPause();
    }

    private void _Pause()
    {

        var animatorList = new List<PauseAnimator>();

        var animatorArray = GetComponentsInChildren(typeof(Animator));
        foreach (Animator animator in animatorArray)
        {
            var pauseAnimator = new PauseAnimator();
            pauseAnimator.animator = animator;

            pauseAnimator.prevEnabled = animator.enabled;

            animator.enabled = false;
            animatorList.Add(pauseAnimator);

        }
        pauseAnimatorArray = animatorList.ToArray();       
    }

    private void _UnPause()
    {
        _UnPauseAnimatorArray();
    }

    /// <summary>
    /// With no snapshot, because it was never paused or is already unpaused, this returns at once.
    /// Clearing the array afterwards makes a second UnPause do nothing.
    /// </summary>
    private void _UnPauseAnimatorArray()
    {
        if (pauseAnimatorArray == null)
            return;

        foreach (var anim in pauseAnimatorArray)
        {
            anim.animator.enabled = anim.prevEnabled;
        }
        pauseAnimatorArray = null;
    }
}
