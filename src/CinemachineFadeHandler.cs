/*
 * Fades a virtual camera by stepping its CinemachineStoryboard overlay alpha each frame: a fade-in
 * lowers m_Alpha toward 0 and a fade-out raises it toward 1. FadeInCamera and FadeOutCamera set
 * fading at once and start a coroutine that sets the direction flag 0.1 seconds later, and Update
 * does the stepping. When a fade-out ends with moveToNext set, it asks CinematicCameraManager to
 * advance to the next shot.
 */
using System.Collections;
using System.Collections.Generic;
using Cinemachine;
using UnityEngine;
using UnityEngine.Serialization;

public class CinemachineFadeHandler : MonoBehaviour
{
    [SerializeField] private CinemachineStoryboard stroyBoard;
    [SerializeField] private float storyBoardAlpha;
    [SerializeField] private bool fadeIn;
    [SerializeField] private bool fadeOut;
    /// <summary>
    /// Gates Update; during the 0.1 second delay it is already true but no direction flag is set
    /// yet, so alpha is only read.
    /// </summary>
    [SerializeField] private bool fading;
    [SerializeField] private bool moveToNext = true;
    
    void Awake()
    {
        stroyBoard = GetComponent<CinemachineStoryboard>();
    }

    public void FadeInCamera()
    {
        fading = true;
        StartCoroutine(FadeInWithDelay());
    }

    /// <summary>
    /// With next set to false, moveToNext stays false until a later call sets next back
    /// to true.
    /// </summary>
    public void FadeOutCamera(bool next = true)
    {
        // Both branches start the same fade-out; they differ only in moveToNext and the log line.
        if (next)
        {
            print("going to next");
            fading = true;
            moveToNext = true;
            StartCoroutine(FadeOutWithDelay());
        }
        else
        {
            print("print not going to the next camera");
            fading = true;
            moveToNext = false;
            StartCoroutine(FadeOutWithDelay());
        }
    }

    IEnumerator FadeInWithDelay()
    {
        yield return new WaitForSeconds(0.1f);
        fadeIn = true;
    }
    
    IEnumerator FadeOutWithDelay()
    {
        yield return new WaitForSeconds(0.1f);
        fadeOut = true;
    }

    public void StartAlphaZero()
    {
        if (stroyBoard == null)
        {
            stroyBoard = GetComponent<CinemachineStoryboard>();
        }
        // Sets the overlay fully transparent at once, with no fade.
        stroyBoard.m_Alpha = 0;
    }

    public void StartAlphaOne()
    {
        if (stroyBoard == null)
        {
            stroyBoard = GetComponent<CinemachineStoryboard>();
        }

        stroyBoard.m_Alpha = 1;

    }
    
    void Update()
    {
        if (fading)
        {
            if (stroyBoard == null)
            {
                stroyBoard = GetComponent<CinemachineStoryboard>();
            }
            
            // Alpha is read before stepping, so the last step can pass the bound by less than
            // 0.01; at 0.01 per frame a full fade takes about 100 frames, roughly 1.7 seconds at
            // 60 fps.
            storyBoardAlpha = stroyBoard.m_Alpha;
            if (fadeIn)
            {
                if (storyBoardAlpha > 0)
                {
                    stroyBoard.m_Alpha -= 0.01f;
                }
                else
                {
                    fadeIn = false;
                    fading = false;
                }
            }

            if (fadeOut)
            {
                if (storyBoardAlpha < 1)
                {
                    stroyBoard.m_Alpha += 0.01f;
                }
                else
                {
                    print("fade done");
                    fadeOut = false;
                    fading = false;
                    // Without a manager instance the fade-out just ends.
                    if (CinematicCameraManager.Instance != null)
                    {
                        if (moveToNext)
                        {
                            print("going to next camera calling manager");
                            CinematicCameraManager.Instance.GoToNextCamera();
                        }
                        else
                        {
                            print("asked to skip");
                        }
                    }
                }
            }
        }
    }
}
