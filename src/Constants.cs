/*
 * Holds the key, M, that InterfaceManager checks each frame to toggle its spec panel.
 */
using UnityEngine;

public class Constants {
    public static KeyCode KEY_BINDING_MENU = KeyCode.M;
}
