/*
 * Declares an empty MonoBehaviour with no fields or behaviour.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class AssetPipelineManager : MonoBehaviour
{
}
