using UnityEngine;

namespace RC.DataItem
{
    /// <summary>
    /// A level scene's settings, set in the inspector: the altitude limits and the sprite ids of
    /// its background layers.
    /// </summary>
    public class LevelConfig : MonoBehaviour
    {
        public float LevelTopPosition;
        public float LevelBottomPosition;
        public int   IdMd1SlicedSprite;
        public int   IdMd1Sprite;
        public int   IdMd2SlicedSprite;
        public int   IdMd2Sprite;
        public int   IdMd3SlicedSprite;
        public int   IdMd3Sprite;
        public int   IdSkyObjectSprite;
        public int   IdSkySlicedSprite;
    }
}
