/*
 * On its tutorial steps, leaves the drawing editor if that is the current state: guests exit
 * without saving, and other users save their drawing changes.
 */
using UnityEngine;
using DORRATEC;

public class TutorialExitDrawingEditor : TutorialEventHook
{
    protected override void TutorialStep()
    {
        if (StateManager.Instance.isCurrentState(DORRATECState.DrawingEditor))
        {
            if (DorratecApplication.IsGuest)
            {
                DrawingEditorManager.Instance.drawingEditorUI.ExitDrawingEditorWithoutSaving();
            } else
            {
                DrawingEditorManager.Instance.drawingEditorUI.SaveDrawingChanges();
            }     
        }
    }
}
