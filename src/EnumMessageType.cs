/*
 * Message header whose type field is marshalled as a 4-byte unsigned integer, and MessageType has
 * only NONE, which is 0.
 */
using System.Runtime.InteropServices;
using UnityEngine;

struct BaseMessage
{
    [MarshalAs(UnmanagedType.U4)]
    public MessageType type;
}

enum MessageType
{
    NONE,
}
