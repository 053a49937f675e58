/*
 * Collects inspector references for gizmo display: a material, the two gizmo lists, a material
 * database, a base colour and display flags.
 */
using System.Collections.Generic;
using UnityEngine;

public class GizmoManager : MonoBehaviour
{
    public Material fixAsset;
    public List<ConnectionGizmo> connectionGizmos;
    public List<BaseGizmo> baseGizmos;

    /// <summary>
    /// Public but hidden in the inspector, so these lists and flags are meant to be set from code.
    /// </summary>
    [HideInInspector] public List<GameObject> allGO;
    [HideInInspector] public List<GameObject> allProductGO;

    [Space(10)]
    public MaterialManagerSO materialDatabase;
    public Color baseColor = Color.green;
    [HideInInspector] public bool showLabels = true;
    [HideInInspector] public bool showConnectionPoints = true;
    [HideInInspector] public bool showBaseGizmos = true;
}
