/*
 * Data-only component that holds a level part's ID, length, two arrow positions and a difficulty,
 * all as public fields set from the inspector or from other code.
 */
using RC.DataItem;
using UnityEngine;

namespace TORVATIA.Level {
    public class PartOfLevel : MonoBehaviour {
        public enum LevelDifficult {
            None,
            Easy,
            Medium,
            Hard,
        };
        public int Id;
        public float Length;
        public Vector3 RigthArrow = Vector3.zero;
        public Vector3 LeftArrow = Vector3.zero;
        public LevelDifficult levelDifficult = LevelDifficult.None;
        const float MIN_SIZE_OF_LINE = 10.0f;
        const float PART_OF_LENGTH = 10.0f;
    }
}
