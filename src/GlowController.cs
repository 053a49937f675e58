/*
 * Keeps one scene-wide controller that moves objects into the OverUI layer to outline them and
 * later puts them back. EnableOutline moves an object and its eligible descendants, recording each
 * in _glowableObjects. DisableAllOutline walks that list and restores every layer from the nearest
 * GlowObjectCmd's previousLayer.
 */
using System.Collections.Generic;
using UnityEngine;

public class GlowController : MonoBehaviour
{
    public Color glowColor = Color.blue;
    public float outlineSize = 1.5f;
    private static GlowController _instance;
    /// <summary>
    /// Found with FindObjectOfType only when accessed before any Awake has run; after that, each
    /// Awake overwrites it with the latest controller.
    /// </summary>
    public static GlowController Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<GlowController>();
            }
            return _instance;
        }
    }

    public Camera mainCamera;
    [SerializeField] private List<GameObject> _glowableObjects = new List<GameObject>();

    void Awake()
    {
        _instance = this;
    }

    public void EnableOutline(GlowObjectCmd glowObjectCmd, bool enable)
    {
        if (glowObjectCmd == null)
        {
            return;
        }

        glowObjectCmd.SetOutlineColor(enable);

        // GetComponentsInChildren also returns the object's own transform, so the object itself
        // can be added here as well as below.
        if (glowObjectCmd.transform.childCount > 0)
        {
            glowObjectCmd.GetComponentInParent<GlowObjectCmd>().previousLayer = glowObjectCmd.previousLayer;
            foreach (Transform child in glowObjectCmd.GetComponentsInChildren<Transform>())
            {
                if (CanEnableOutline(child.gameObject))
                {
                    child.gameObject.layer = LayerMask.NameToLayer("OverUI");
                    _glowableObjects.Add(child.gameObject);
                }
            }
        }

        if (enable)
        {
            _glowableObjects.Add(glowObjectCmd.gameObject);
            return;
        }

        // Turning one object off restores and forgets every outlined object, not just this one.
        this.DisableAllOutline();
    }

    public void DisableAllOutline()
    {
        foreach (var go in _glowableObjects)
        {
            if (go)
            {
                // Destroyed objects fail the bool test and are skipped. Each layer comes from the
                // GlowObjectCmd on the object itself or its nearest ancestor.
                go.gameObject.layer = (int)go.GetComponentInParent<GlowObjectCmd>().previousLayer;
            }
        }
        _glowableObjects.Clear();
    }

    /// <summary>
    /// A null object gives true, because a null layer never equals Mask.
    /// </summary>
    private bool CanEnableOutline(GameObject go) => go?.layer != (int)DORRATEC.Layer.Mask;
}
