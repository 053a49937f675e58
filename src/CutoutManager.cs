/*
 * Keeps one CutoutManager instance and swaps a chosen surface's material for alphaCutoutMat.
 * ChangeSurfaceToCutout stores the object, caches its Renderer, and applies the material only when
 * meshCutouts holds at least one texture. SetSurfaceForCutout runs the same steps on the surface
 * set in the inspector.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class CurrentSurface 
{
    public GameObject obj;
    public Renderer objRenderer;
}
public class CutoutManager : MonoBehaviour
{
    private static CutoutManager _instance;

    public static CutoutManager Instance
    {
        get { return _instance; }
    }

    public List<Texture2D> meshCutouts = new List<Texture2D>();
    public CurrentSurface currentSurface;

    GameObject lastEditedSurface;

    public Material alphaCutoutMat;
    /// <summary>
    /// A second CutoutManager destroys its whole GameObject, so the first one stays as Instance.
    /// </summary>
    void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            _instance = this;
        }
    }

    /// <summary>
    /// Set the surface in editor for signage cutout
    /// </summary>
    public void SetSurfaceForCutout()
    {
       ChangeSurfaceToCutout(currentSurface.obj);
    }
    /// <summary>
    /// Only the material is replaced; none of the meshCutouts textures is assigned here, because
    /// the list only decides whether the swap happens.
    /// </summary>
    public void SetCutoutTexture()
    {
        if (meshCutouts.Count == 0)
        {
            print("Cutout list is empty");
            return;
        }

        currentSurface.objRenderer.material = alphaCutoutMat;
    }

    public void GetSurfaceRenderer()
    {
        if (currentSurface.obj != null)
        {
            currentSurface.objRenderer = currentSurface.obj.GetComponent<Renderer>();
        }
        else
        {
            print("No surface to check");
        }
    }

    public void ChangeSurfaceToCutout(GameObject cutoutSurface)
    {
        currentSurface.obj = cutoutSurface;
        GetSurfaceRenderer();
        SetCutoutTexture();
    }



}
