/*
 * Indices of shared values, where length is 6, the number of entries before it.
 */
using UnityEngine;

enum SharedVar {

    MOUSE_X,
    MOUSE_Y,

    DRAGGABLE_ID,
    MOUNT_TYPE,

    MOUSE_ORBIT,
    MOUSE_SLIDE,

    length
}
