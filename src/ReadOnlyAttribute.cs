using UnityEngine;

/// <summary>
/// Marks a serialised field that the inspector shows but does not let the user edit.
/// </summary>
public class ReadOnlyAttribute : PropertyAttribute
{
}
