/*
 * Maps each PaletteSchema enum value to a configured PaletteColor swatch and turns it into a Color
 * through WhiteLabelConfig. On Awake the component registers itself as the shared instance,
 * creates one container per enum value, then pairs each container with the swatch whose name
 * matches the enum name. GetColor then finds the container for a requested value.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace DORRATEC
{
    public class ColorSchema : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake; the Instance getter falls back to a scene search when it is read while
        /// this is still null.
        /// </summary>
        private static ColorSchema instance;

        /// <summary>
        /// Built at runtime with one entry per enum value, in declaration order; entries are
        /// appended to whatever the list already holds.
        /// </summary>
        public List<PaletteContainer> colorContainer = new List<PaletteContainer>();
        /// <summary>
        /// Swatches set up on the component; each is matched to an enum value by its name.
        /// </summary>
        public List<PaletteColor> paletteColor = new List<PaletteColor>();
        public static ColorSchema Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<ColorSchema>();
                }
                return instance;
            }
        }
        private void Awake()
        {
            instance = this;
            GenerateColorContainers();
        }

        void GenerateColorContainers()
        {
            foreach (var colorSchema in Enum.GetValues(typeof(PaletteSchema)))
            {
                var color = new PaletteContainer();
                color.palette = (PaletteSchema)colorSchema;
                colorContainer.Add(color);
            }

            FillColorContainers();
        }

        void FillColorContainers()
        {
            for (int i = 0; i < colorContainer.Count; i++)
            {
                string palette = colorContainer[i].palette.ToString();

                for (int j = 0; j < paletteColor.Count; j++)
                {
                    string swatchPalette = paletteColor[j].name;

                    palette.ToLower();
                    swatchPalette.ToLower();

                    // The comparison ignores letter case by itself. The first swatch with a
                    // matching name wins, because the break skips later ones. A container with no
                    // matching swatch keeps its default paletteColor.
                    if (String.Equals(palette, swatchPalette, StringComparison.OrdinalIgnoreCase))
                    {
                        colorContainer[i].paletteColor = paletteColor[j];
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Scans every container and keeps the last match. If no container holds the requested
        /// value, the default Color is returned, with all four channels zero.
        /// </summary>
        public Color GetColor(PaletteSchema colorSchema)
        {
            Color color = new Color();

            foreach (PaletteContainer containerSchema in colorContainer)
            {
                if (containerSchema.palette == colorSchema)
                {
                    color = WhiteLabelConfig.GetColor(containerSchema.paletteColor);
                }
            }

            return color;
        }
    }

    [Serializable]
    public class PaletteContainer
    {
        public PaletteSchema palette;
        public PaletteColor paletteColor;

    }
}
