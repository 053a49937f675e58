/*
 * Serializable record that pairs a named mounting height with a numeric value and a display label,
 * plus a check for whether the name is one of the accessibility heights.
 */
using UnityEngine;

[System.Serializable]
public class OffsetHeight
{
    [System.Serializable]
    public enum HeightName
    {
        Undefined, // use Initial Placement instead
        /// <summary>
        /// An alias with the same underlying value as Undefined, so the two compare equal and a
        /// switch cannot list both as cases.
        /// </summary>
        NotApplicable = Undefined,
        Standard,
        Handicap,
        Child,
        MountTop,
        MountUnder,
        MountCountertop,
        OBCHeight,
        ADAHeight,
        NBCHeight
    }

    public OffsetHeight.HeightName heightName;

    public float heightValue;

    public string heightLabel;

    public OffsetHeight(float value, OffsetHeight.HeightName name, string label)
    {
        heightValue = value;
        heightName = name;
        heightLabel = label;
    }

    /// <summary>
    /// Returns true for Handicap, OBCHeight, ADAHeight and NBCHeight. Every other name, Undefined
    /// included, falls through to false.
    /// </summary>
    public bool IsHandicapHeight()
    {
        switch (heightName)
        {
            case OffsetHeight.HeightName.Handicap:
            case OffsetHeight.HeightName.OBCHeight:
            case OffsetHeight.HeightName.ADAHeight:
            case OffsetHeight.HeightName.NBCHeight:
                return true;
        }
        return false;
    }
}
