/*
 * Positions a horizontal division line on a diagram at a fraction of its height and labels it with
 * the matching ceiling height, in metres or in feet and inches. SetDivision also returns that
 * height in metres.
 */
using UnityEngine;
using TMPro;

namespace DORRATEC
{
    public class UIDiagramDivisionLine : MonoBehaviour
    {
        public TextMeshProUGUI divisionLabel;

        public RectTransform DiagramImage;
        float diagramHeight => DiagramImage.rect.height;

        /// <summary>
        /// Sets the position of the line relative to height
        /// </summary>
        /// <param name="heightPercent"></param>
        /// <returns></returns>
        public float SetDivision(float heightPercent)
        {
            transform.localPosition = new Vector3(transform.localPosition.z, heightPercent * diagramHeight, transform.localPosition.z);
            // Scales the ceiling height from MeshCreator by the same fraction; for example, 0.5 of
            // 2.4 gives 1.2.
            float ceilingMetre = MeshCreator.instance.ceilingHeight * heightPercent;

            if (UISettingsManager.isMetric)
            {
                // Rounds to three decimal places, so 1.23456 is shown as "1.235m".
                float cm = Mathf.Round(ceilingMetre * 1000f) / 1000f;
                divisionLabel.text = string.Format("{0}m", cm);
            }
            else
            {
                int inch = 0;
                int foot = 0;
                // The helper splits the metres into whole feet and inches for a label such as 4'
                // 7".
                Utils.MetreToFootAndInch(ceilingMetre, out inch, out foot);
                divisionLabel.text = string.Format("{0}' {1}\"", foot, inch);
            }

            return ceilingMetre;
        }
    }
}
