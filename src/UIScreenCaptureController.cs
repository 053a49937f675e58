/*
 * Toggles a capture dropdown. It is hidden at start, and each ShowCaptureDropdown call opens it
 * when closed or closes it when open.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using DORRATEC;
using TMPro;

public class UIScreenCaptureController: MonoBehaviour
{
    public GameObject captureDropdown;

    private void Start()
    {
        captureDropdown.SetActive(false) ;
    }

    public void ShowCaptureDropdown()
    {
        if (captureDropdown.activeSelf == false)
        {
            captureDropdown.SetActive(true);
            return;
        }
        HideCaptureDropdown();
    }

     public void HideCaptureDropdown()
    {
        captureDropdown.SetActive(false) ;
    }

    private void Update(){

    }

    
}
