/*
 * Tags a GameObject with its wall decor type value.
 */
using UnityEngine;
public class WallDecorType: MonoBehaviour {
    public WALL_DECOR_TYPE type;
}
