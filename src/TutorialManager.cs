/*
 * Singleton that drives the tutorial overlay. NextStep and BackStep only set Animator triggers,
 * and the four step events carry per-step data to anchor and hook components. The anchors call
 * back SetPointer, SetCard or SetFurtherInfo, which reparent the shared pointer, card and info
 * panel under the anchor's transform. StopTutorial and ResetTutorialUI pull those overlays back
 * under this object and hide the overlay through its CanvasGroup rather than by deactivating it. A
 * session flag keeps TryStartTutorial from starting the tutorial again until ResetSession clears
 * it.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORRATEC;
using I2.Loc;

public class TutorialManager : MonoBehaviour
{
    public CanvasGroup TutorialCanvas;
    public Animator TutorialAnimator;

    [Space(10)]
    public GameObject SettingsPrompt;

    public string startingProductNumber;
    public string finishingProductNumber;
    

    // For use to start the tutorial
    [Space(10)]
    public GameObject StartWindow;

    /// <summary>
    /// Set by StartTutorial and cleared only by ResetSession; it blocks automatic starts from
    /// TryStartTutorial but not direct calls to StartTutorial.
    /// </summary>
    private bool tutorialStartedThisSession = false;

    // For use at reaching the ending state
    public GameObject EndWindow;

    // Custom display overlays
    public RectTransform pointer;

    public RectTransform card;
    public TextMeshProUGUI cardStep;
    public TextMeshProUGUI cardText;
    /// <summary>
    /// Label that SetCard places directly before the step number, with no separator added.
    /// </summary>
    LocalizedString stepString = "Step Number";

    public RectTransform furtherInfo;
    public Image furtherInfoImage;
    public TextMeshProUGUI furtherInfoTitle;
    public TextMeshProUGUI furtherInfoText;
    public Image furtherInfoLeftChevron;
    public Image furtherInfoUpChevron;
    public Image furtherInfoRightChevron;

    // Events
    public Action<int, Vector3> OnTutorialStepPointer;
    public Action<int, string, Vector2, Vector3> OnTutorialStepCard;
    public Action<int, bool, Sprite, string, string, float, Vector3, bool, bool, bool> OnTutorialStepFurtherExplanation;
    public Action<int> OnTutorialStep;

    #region Singleton
    private static TutorialManager instance;
    /// <summary>
    /// Found lazily with FindObjectOfType on first access and then cached; if the scene has no
    /// TutorialManager, it returns null and searches again on the next access.
    /// </summary>
    public static TutorialManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType<TutorialManager>();
            }
            return instance;
        }
    }
    #endregion

    /// <summary>
    /// Allows the tutorial to start again in a new session
    /// </summary>
    public void ResetSession()
    {
        tutorialStartedThisSession = false;
    }

    void Start()
    {
        ResetTutorialUI();
    }

    public void TryStartTutorial()
    {
        // Starts only when the startup setting is on and no start has happened this session; the
        // settings prompt follows the setting either way.
        if (UISettingsManager.isTutorialStartupOn && !tutorialStartedThisSession)
        {
            StartTutorial();
        }
        SettingsPrompt.SetActive(UISettingsManager.isTutorialStartupOn);
    }

    public void StartTutorial()
    {
        // Leaves the drawing editor or the download panel for the 3D room edit state before the
        // tutorial shows.
        if (StateManager.Instance.isCurrentState(DORRATECState.DrawingEditor) || StateManager.Instance.isCurrentState(DORRATECState.DownloadPanel))
        {
            StateManager.Instance.EnterStateTrigger(DORRATECState.RoomEdit3D);
        }

        // Replays the Init state on layer 0, so a restart begins there rather than wherever an
        // earlier run stopped.
        TutorialAnimator.Play("Init", 0);
        // Visibility and input are switched through the CanvasGroup, and the canvas object itself
        // stays active.
        TutorialCanvas.alpha = 1f;
        TutorialCanvas.blocksRaycasts = true;
        TutorialCanvas.interactable = true;
        StartWindow.SetActive(true);
        EndWindow.SetActive(false);

        tutorialStartedThisSession = true;
    }

    public void NextStep()
    {
        TutorialAnimator.SetTrigger("NextStep");
        // The first NextStep also closes the start window.
        if (StartWindow.activeSelf)
        {
            StartWindow.SetActive(false);
        }
    }

    public void BackStep()
    {
        TutorialAnimator.SetTrigger("BackStep");
    }

    public void StopTutorial()
    {
        Debug.Log("Stopped tutorial");

        // Pulls the overlays back under this manager before hiding, so they don't stay visible
        // under an anchor or get destroyed along with an anchor's object.
        pointer.transform.SetParent(this.transform);
        card.transform.SetParent(this.transform);
        furtherInfo.transform.SetParent(this.transform);

        // Broadcasts step -1 to every subscriber: shadows hide unless they list -1, and hooks
        // react only if they list it.
        OnTutorialStep?.Invoke(-1);

        TutorialCanvas.alpha = 0f;
        TutorialCanvas.blocksRaycasts = false;
        TutorialCanvas.interactable = false;

        // Ensures the app ends in the 3D room edit state, triggering it only when it isn't already
        // current.
        if (!StateManager.Instance.isCurrentState(DORRATECState.RoomEdit3D))
        {
            StateManager.Instance.EnterStateTrigger(DORRATECState.RoomEdit3D);
        }
    }

    /// <summary>
    /// Does the same overlay reset as StopTutorial but without broadcasting -1 or changing state;
    /// Start calls it so the tutorial begins hidden.
    /// </summary>
    public void ResetTutorialUI()
    {
        Debug.Log("Reset tutorial");

        pointer.transform.SetParent(this.transform);
        card.transform.SetParent(this.transform);
        furtherInfo.transform.SetParent(this.transform);

        TutorialCanvas.alpha = 0f;
        TutorialCanvas.blocksRaycasts = false;
        TutorialCanvas.interactable = false;
    }

    #region Seting Functions
    public void SetPointer(int step, Vector3 pos, Transform parent)
    {
        // Reparents first, so pos is applied in the anchor's local space.
        pointer.SetParent(parent);
        pointer.localPosition = pos;
    }

    public void SetCard(int step, string text, Vector2 cardSize, Vector3 cardPos, Transform parent)
    {
        cardStep.text = stepString + step.ToString();
        cardText.text = text;

        // Reparenting comes before positioning, so cardPos is local to the anchor, and sizeDelta
        // sets the card's size.
        card.SetParent(parent);
        card.localPosition = cardPos;
        card.sizeDelta = cardSize;
    }

    public void SetFurtherInfo(int step, bool isActive, Sprite image, string title, string text, float width, Vector3 pos, Transform parent, bool leftChevron, bool upChevron, bool rightChevron)
    {
        // When isActive is false, the panel is only hidden and the other arguments are ignored, so
        // its previous content and parent stay as they were.
        furtherInfo.gameObject.SetActive(isActive);

        if (isActive)
        {
            furtherInfoImage.sprite = image;
            furtherInfoTitle.text = title;
            furtherInfoText.text = text;

            // Each chevron is shown in white or hidden by making it fully transparent with
            // Color.clear, rather than by being disabled.
            if (leftChevron)
            {
                furtherInfoLeftChevron.color = Color.white;
            }
            else
            {
                furtherInfoLeftChevron.color = Color.clear;
            }
            if (upChevron)
            {
                furtherInfoUpChevron.color = Color.white;
            }
            else
            {
                furtherInfoUpChevron.color = Color.clear;
            }
            if (rightChevron)
            {
                furtherInfoRightChevron.color = Color.white;
            }
            else
            {
                furtherInfoRightChevron.color = Color.clear;
            }

            furtherInfo.SetParent(parent);
            // Only the width comes from the event, and the height keeps the panel's current rect
            // height; with non-stretching anchors, a width of 400 on a 250-tall panel gives 400 by
            // 250.
            furtherInfo.sizeDelta = new Vector2(width, furtherInfo.rect.height);
            furtherInfo.localPosition = pos;
        }
    }
    #endregion
}
