/*
 * Serializable MonoBehaviour with no fields or methods of its own.
 */
using System;
using UnityEngine;

namespace TORVATIA.Level {
    [Serializable]
    public class PlaneConfig : MonoBehaviour {

    }
}
