/*
 * Serializable record of a raycast result: world hit flag, hit details, position and tag, and the
 * product or world element struck.
 */
using System;
using UnityEngine;

namespace DORRATEC {
    [Serializable]
    public class RayHitMetadata {
        public bool isWorldHit;
        public GameObject productHit;
        public GameObject worldElementHit;
        public RaycastHit worldHitInfo;
        public Vector3 worldHitPosition = Vector3.zero;
        public string worldTag = "";
    }
}
