/*
 * A wall-options tab that keeps the inherited underline tab behaviour unchanged.
 */
using UnityEngine;

public class UITabWallOptionsController : UIUnderlineTabController
{
}
