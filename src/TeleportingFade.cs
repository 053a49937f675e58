/*
 * Drives a screen fade around locomotion: an instant fade-out when movement starts and a fade-in
 * when it ends.
 */
using UnityEngine;
using UnityEngine.XR.Interaction.Toolkit;

public class TeleportingFade : MonoBehaviour
{
    public Animator fadeAnimator;
    public LocomotionProvider locomotionProvider;

    public void StartFade(LocomotionSystem locomotionSystem)
    {
        fadeAnimator.SetTrigger("FadeOutInstant");
    }

    public void EndFade(LocomotionSystem locomotionSystem)
    {
        fadeAnimator.SetTrigger("FadeIn");
    }

    private void OnEnable()
    {
        // Handlers are added on enable and removed on disable, so a disabled object receives no
        // locomotion callbacks.
        locomotionProvider.startLocomotion += StartFade;
        locomotionProvider.endLocomotion += EndFade;
    }

    private void OnDisable()
    {
        locomotionProvider.startLocomotion -= StartFade;
        locomotionProvider.endLocomotion -= EndFade;
    }
}
