/*
 * Runs a loading screen. A DOTween tween spins the throbber endlessly, and a localized label steps
 * through a serialized list of terms once text switching has been started. Enabling resumes the
 * existing tween, or creates it on first use, shows the first term and resets the switch state.
 * Disabling pauses the tween and stops switching. Update adds up frame time and, each time it
 * passes the current interval, shows the term at the current index and advances the index. The
 * label changes only after StartLoadingScreenText has been called following an enable.
 */
using DG.Tweening;
using I2.Loc;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DORRATEC
{
    public class LoadingScreenController : MonoBehaviour
    {
        [SerializeField] private RectTransform throbberTransform;
        /// <summary>
        /// Added to the local rotation every 0.1 seconds, which is 350 degrees per second about Z.
        /// Incremental loops make each cycle continue from where the last one ended.
        /// </summary>
        private Vector3 rotationStep = new Vector3(0, 0, -35);
        [SerializeField]
        private Localize loadingScreenText;

        [SerializeField]
        private List<string> loadingText = new List<string>();
        DG.Tweening.Tweener throbberRot;
        [SerializeField]
        private float timer = 0;

        [SerializeField]
        private int currentLoadingIndex;
        [SerializeField]
        private int randomSwitch;
        [SerializeField]
        private bool startTextSwitchTimer;

        public void OnEnable()
        {
            if (throbberRot != null)
            {
                throbberRot.Play();
            }
            else
            {
                AnimateThrobber();
            }

            // The list must hold at least one entry; an empty list throws here.
            loadingScreenText.Term = loadingText[0];
            // Seconds to wait before the next switch; the timer is compared against it.
            randomSwitch = 2;
            currentLoadingIndex = 0;
            timer = 0;
        }
        public void OnDisable()
        {
            // Pausing keeps the tween, so the next OnEnable resumes it instead of creating a
            // second one.
            throbberRot.Pause();
            startTextSwitchTimer = false;
            currentLoadingIndex = 0;
            timer = 0;
        }

        /// <summary>
        /// Starts switching the loading screen text over time.
        /// </summary>
        public void StartLoadingScreenText()
        {
            startTextSwitchTimer = true;
        }

        /// <summary>
        /// Animate throbber from base Unity Code (DO TWEEN)
        /// </summary>
        public void AnimateThrobber()
        {
            throbberRot = throbberTransform.DOBlendableLocalRotateBy(rotationStep, 0.1f).SetLoops(-1, LoopType.Incremental);
        }

        void Update()
        {
            try
            {
                if(startTextSwitchTimer)
                {
                    timer += Time.deltaTime;
                    if (timer >= randomSwitch)
                    {
                        print("next loading screen text");
                        // On the first switch the index is still 0, so term 0 is set again. With
                        // three terms, indices 0, 1 and 2 are shown; at index 3 the indexer
                        // throws.
                        UpdateLoadingScreenText(loadingText[currentLoadingIndex]);
                        // With int arguments Random.Range excludes the upper bound, so this
                        // returns 2 and the interval stays two seconds.
                        randomSwitch = UnityEngine.Random.Range(2,3);
                        currentLoadingIndex++;
                        timer = 0;
                    }
                }
            }
            catch (Exception)
            {
                // Reached when the index runs past the end of the list. Switching stops and the
                // last term stays on screen until the next enable resets the state.
                print("Broken");
                startTextSwitchTimer = false;
                return;
            }
        }
        /// <summary>
        /// Update Localization text of loading screen from codebase
        /// </summary>
        /// <param name="text">New Localized text</param>
        public void UpdateLoadingScreenText(string text)
        {
            loadingScreenText.Term = text;
        }
    }
}
