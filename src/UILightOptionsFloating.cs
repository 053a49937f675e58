/*
 * Moves a floating light options panel to a given position and hands the given wall decor object
 * to its edit and delete controls.
 */
using UnityEngine;

public class UILightOptionsFloating : MonoBehaviour
{
    public DORRATEC.UIEditLight lightEdit;
    public DORRATEC.UIDeleteWallDecor lightDelete;

    public void SetPosition(Vector3 pos, GameObject wallDecor)
    {
        transform.position = pos;
        lightEdit.SetLightObject(wallDecor);
        lightDelete.wallDecor = wallDecor;
    }
}
