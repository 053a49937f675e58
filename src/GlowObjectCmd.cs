/*
 * Moves its object into the OverUI layer while outlined and back afterwards, keeping the prior
 * layer in previousLayer. Enabling twice in a row saves OverUI as the prior layer.
 */
using System.Collections.Generic;
using UnityEngine;

public class GlowObjectCmd : MonoBehaviour
{
    public LayerMask previousLayer;

    public List<GameObject> children;

    private void init()
    {
        this.previousLayer = gameObject.layer;
        foreach (Transform child in this.transform)
        {
            this.children.Add(child.gameObject);
        }
    }

    public void SetOutlineColor(bool outlineEnabled)
    {
        if (outlineEnabled)
        {
            this.previousLayer = gameObject.layer;
            transform.gameObject.layer = LayerMask.NameToLayer("OverUI");
        }
        else
        {
            transform.gameObject.layer = (int)this.previousLayer;
        }
    }
}
