/*
 * Animator state behaviour describing one tutorial step. On the outermost entry to its state, it
 * resolves the localized card and explanation texts and applies the white-label name. It then
 * publishes the pointer, card, further-explanation and step events through TutorialManager, in
 * that order.
 */
using UnityEngine;
using I2.Loc;
using DORRATEC;

public class TutorialAnimatorStep : StateMachineBehaviour
{
    public int step;

    public Vector3 pointerLocalPos;

    public string CardText;
    public LocalizedString CardTextString;

    public Vector2 CardSize;

    public Vector3 CardLocalPos;

    // further explanation

    public bool isFurtherExplanation;

    public Sprite furtherExplanationImage;

    public string furtherExplanationTitle;
    public LocalizedString furtherExplanationTitleString;

    public string furtherExplanationText;
    public LocalizedString furtherExplanationTextString;

    public float furtherExplanationWidth;

    public Vector3 furtherExplanationPos;

    public bool furtherExplanationShowLeftChevron;
    
    public bool furtherExplanationShowUpChevron;
    
    public bool furtherExplanationShowRightChevron;

    int stateLevels;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // Only the entry that takes the count from 0 to 1 publishes, and exit only decrements the
        // count.
        stateLevels++;
        if (stateLevels == 1)
        {
            TutorialManager.Instance.OnTutorialStepPointer?.Invoke(step, pointerLocalPos);

            // Assigning a LocalizedString to a string gives its translation for the current
            // language, and this overwrites the plain text fields on every entry.
            CardText = CardTextString;
            furtherExplanationText = furtherExplanationTextString;
            furtherExplanationTitle = furtherExplanationTitleString;

            // Only the card and explanation texts get the white-label name. The explanation title
            // is published as translated.
            if (!string.IsNullOrEmpty(WhiteLabelConfig.Title))
            {
                CardText = WhiteLabelConfig.SetWhiteLabelName(CardText);
                furtherExplanationText = WhiteLabelConfig.SetWhiteLabelName(furtherExplanationText);
            }

            TutorialManager.Instance.OnTutorialStepCard?.Invoke(step, CardText, CardSize, CardLocalPos);
            TutorialManager.Instance.OnTutorialStepFurtherExplanation?.Invoke(
                step,
                isFurtherExplanation,
                furtherExplanationImage,
                furtherExplanationTitle,
                furtherExplanationText,
                furtherExplanationWidth,
                furtherExplanationPos,
                furtherExplanationShowLeftChevron,
                furtherExplanationShowUpChevron,
                furtherExplanationShowRightChevron
                );
            // The plain step event comes last, after the card and explanation data have already
            // gone out.
            TutorialManager.Instance.OnTutorialStep?.Invoke(step);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        stateLevels--;
    }
}
