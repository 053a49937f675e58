/*
 * Builds a fixed set of three test heights whose values move up by one on each call, through a
 * static seed.
 */
using System.Collections.Generic;
using UnityEngine;

public class OffsetPlacementManager
{
    static float seed = 0;

    public static List<OffsetHeight> MakeTestAccHeights()
    {
        List<OffsetHeight> heights = new List<OffsetHeight>();
        heights.Add(new OffsetHeight(seed + 10, OffsetHeight.HeightName.Standard, "10"));
        heights.Add(new OffsetHeight(seed + 20, OffsetHeight.HeightName.Handicap, "20"));
        heights.Add(new OffsetHeight(seed + 15, OffsetHeight.HeightName.Child, "15"));

        // The first call gives 10, 20 and 15, and the second gives 11, 21 and 16, while the labels
        // stay the same.
        seed = seed + 1;

        return heights;
    }
}
