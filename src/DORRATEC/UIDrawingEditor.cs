using TMPro;
using UnityEngine;
using TaltaTia.Remote.Types;

namespace DORRATEC {
    /// <summary>
    /// The drawing editor's floating panel: the drawing's name and the buttons that save the
    /// drawing or leave the editor without saving.
    /// </summary>
    public class UIDrawingEditor : MonoBehaviour {
        public TMP_InputField drawingNameField;

        /// <summary>
        /// Shows the drawing being edited.
        /// </summary>
        public void Init(SpecResult.SpecDrawing drawing) {
            drawingNameField.text = drawing.name;
        }

        /// <summary>
        /// Saves the drawing under the name in the name field and leaves the editor.
        /// </summary>
        public void SaveDrawingChanges() {
            DrawingEditorManager.Instance.SaveDrawingChanges(drawingNameField.text);
        }

        /// <summary>
        /// Leaves the editor and discards the changes made in it.
        /// </summary>
        public void ExitDrawingEditorWithoutSaving() {
            DrawingEditorManager.Instance.ExitWithoutSaving();
        }
    }
}
