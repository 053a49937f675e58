/*
 * Plays save feedback with DOTween: the save button tints to endColor's colour, a popup fades in,
 * then the tint returns over two seconds while the button stays disabled.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class UISaveEffects : MonoBehaviour
{
    public Image saveImage, endColor;
    public Color start, end;
    public CanvasGroup popup;
    void Start()
    {
       end = endColor.color;
    }

    //Start DoTween animation when Save button is clicked
    public void SaveEffect()
    {
        // The colour is read on each call, so the tint always returns to whatever colour the
        // button had when saving started.
        start = saveImage.color;
        
        Sequence SaveSequence = DOTween.Sequence();

        ButtonActivation(false);
        SaveSequence.Append(saveImage.DOColor(end, .5f));
        SaveSequence.Append(popup.DOFade(1, .25f));
        SaveSequence.Append(saveImage.DOColor(start, 2f));
        SaveSequence.OnComplete(() => {
            ButtonActivation(true);
            });
        // This fade-out runs outside the sequence and starts 5 s after the call, after the 0.5 +
        // 0.25 + 2 = 2.75 s sequence has finished.
        popup.DOFade(0, .25f).SetDelay(5f);

        
    }
    public void ButtonActivation(bool state)
    {
        saveImage.GetComponent<Button>().interactable = state;
    }

}
