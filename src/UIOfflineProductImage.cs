/*
 * A component that holds one public Sprite field for other code to read.
 */
using UnityEngine;

public class UIOfflineProductImage : MonoBehaviour
{
    public Sprite OfflineImage;
}
