/*
 * Animates the quick-start window's height between the signup and login sizes and switches which
 * panels are visible around each animation. The public Show methods compare the current height
 * with the target and start a coroutine only when they differ. Each coroutine hides panels,
 * changes the height by 30 units per wait, snaps to the exact target, and then has UILoginManager
 * set up its UI. ResetToLogin jumps straight to the login height. The RectTransform is cached in
 * Awake, so every public method relies on Awake having run.
 */
using System.Collections;
using UnityEngine;

public class UIQuickStartWindowController : MonoBehaviour
{
    private RectTransform rectTransform;

    public float loginHeight = 920f;
    public float signupHeight = 720f;
    public float originalHeight = 600f;

    private float animationDuration = 0.2f;
    private float animationStep = 30f;

    public GameObject loginPanel;
    public GameObject signupPanel;
    public GameObject buttonsPanel;
    public GameObject loginExpandButton;
    public UILoginManager uiLoginManager;

    private void Awake()
    {
        rectTransform = gameObject.GetComponent<RectTransform>();
    }

    public void ResetToLogin()
    {
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, loginHeight);
        loginExpandButton.SetActive(false);
        uiLoginManager.SetLoginUI(false);
        loginPanel.SetActive(true);
    }

    public void ShowLogin()
    {
        // If the window is already at login height, no coroutine starts and no panels change.
        if (rectTransform.sizeDelta.y != loginHeight)
            StartCoroutine(I_ShowLogin());
    }

    public void ShowForgotPassword()
    {
        // If the window is already expanded, the forgot-password view opens directly without
        // animating first.
        if (rectTransform.sizeDelta.y != loginHeight)
            StartCoroutine(I_ShowForgotPassword());
        else
            uiLoginManager.OnForgotPasswordButton();
    }

    public void ShowSignUp()
    {
        // The analytics event is recorded on every call, even when no animation follows.
        AnalyticsManager.instance.recordEvent("Sign Up - Step 1");
        if (rectTransform.sizeDelta.y != signupHeight)
            StartCoroutine(I_ShowSignUp());
    }

    private IEnumerator I_ShowSignUp()
    {
        // Step time is the total duration split over the number of 30-unit steps, so 920 down to
        // 720 is 200 / 30 ≈ 6.67 steps of about 0.03 s each; a shorter window grows the same way.
        float stepDuration = animationDuration / (Mathf.Abs(rectTransform.sizeDelta.y - signupHeight) / animationStep);
        // The direction comes from the current height, so signup can shrink from the taller login
        // size or grow from a shorter starting size.
        float step = rectTransform.sizeDelta.y > signupHeight ? -animationStep : animationStep;

        loginExpandButton.SetActive(false);
        loginPanel.SetActive(false);
        buttonsPanel.SetActive(false);

        // The loop counts simulated time in stepDuration increments, not frames, so the number of
        // 30-unit steps may not land exactly on the target.
        for (float i = 0; i < animationDuration; i += stepDuration)
        {
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, rectTransform.sizeDelta.y + step);

            yield return new WaitForSeconds(stepDuration);
        }
        // Snap to the exact height, since 30-unit steps rarely end on it.
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, signupHeight);

        uiLoginManager.SetSignUpUI();
    }

    private IEnumerator I_ShowLogin()
    {
        // The step is always +30, so only growth is animated. For example, going from 600 to 920
        // is 320 / 30 ≈ 10.7 steps of about 0.019 s each.
        float stepDuration = animationDuration / ((loginHeight - rectTransform.sizeDelta.y) / animationStep);

        loginExpandButton.SetActive(false);
        signupPanel.SetActive(false);

        for (float i = 0; i < animationDuration; i += stepDuration)
        {
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, rectTransform.sizeDelta.y + animationStep);

            yield return new WaitForSeconds(stepDuration);
        }
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, loginHeight);

        // The login UI and panels are enabled only after the snap, so they appear at full size.
        uiLoginManager.SetLoginUI(false);
        buttonsPanel.SetActive(true);
        loginPanel.SetActive(true);
    }

    private IEnumerator I_ShowForgotPassword()
    {
        float stepDuration = animationDuration / ((loginHeight - rectTransform.sizeDelta.y) / animationStep);

        loginExpandButton.SetActive(false);
        signupPanel.SetActive(false);

        for (float i = 0; i < animationDuration; i += stepDuration)
        {
            rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, rectTransform.sizeDelta.y + animationStep);

            yield return new WaitForSeconds(stepDuration);
        }
        rectTransform.sizeDelta = new Vector2(rectTransform.sizeDelta.x, loginHeight);

        uiLoginManager.SetLoginUI(false);
        buttonsPanel.SetActive(true);
        // Unlike I_ShowLogin, the login panel is not re-enabled here. The forgot-password view is
        // opened instead.
        uiLoginManager.OnForgotPasswordButton();
    }
}
