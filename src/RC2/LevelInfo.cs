/*
 * Extends the shared level description with a serialized candy count.
 */
using System;
using UnityEngine;

namespace RC2
{
    [Serializable]
    class LevelInfo : TORVATIA.Level.LevelInfo
    {
        [SerializeField]
        public int numberOfCandy;
    }
}
