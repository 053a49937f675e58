using UnityEngine;

namespace DORRATEC.UndoRedo
{
    /// <summary>
    /// Base for undoable edits: Execute applies or reapplies a change and Undo reverts it.
    /// </summary>
    public abstract class Command
    {
        public abstract void Execute();
        public abstract void Undo();
    }
}
