/*
 * Adds Ctrl+V pasting and Ctrl+C copying to a TextMesh Pro input field through native functions
 * linked into the build, switched by a selection flag set from outside.
 */
using System.Runtime.InteropServices;
using TMPro;
using UnityEngine;

public class CopyPasteShortcut : MonoBehaviour
{
    public TMP_InputField tmp;
    private bool selected;

    /// <summary>
    /// "__Internal" binds to functions compiled into the player itself rather than to a separate
    /// library.
    /// </summary>
    [DllImport("__Internal")]
    public static extern void CopyPasteReader(string gObj, string vName);

    [DllImport("__Internal")]
    public static extern void CopyPasteWriter(string text);

    public void OnSelected(bool select)
    {
        selected = select;
    }

    private void Update()
    {
        if (selected)
        {
            if (Input.GetKeyDown(KeyCode.V))
            {
                if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
                {
                    // Exceptions from the native call are swallowed so a failed clipboard call
                    // never stops Update.
                    try
                    {
                        // The native reader receives this object's name and "Paste", the name of
                        // the handler below.
                        CopyPasteReader(gameObject.name, "Paste");
                    }
                    catch { }
                }
            }
        }
        else
        {
            if (Input.GetKeyDown(KeyCode.C))
            {
                if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
                {
                    try
                    {
                        CopyPasteWriter(tmp.text);
                    }
                    catch { }
                }
            }
        }
    }

    public void Paste(string pasteValue)
    {
        Debug.Log("SUCCESSFULLY PASTED TEXT: " + pasteValue + "  \nOk you can remove this debug log now");
        // Appends at the end of the text regardless of the caret position, then moves the caret
        // forward by the pasted length.
        tmp.text += pasteValue;

        tmp.caretPosition += pasteValue.Length;
    }

}
