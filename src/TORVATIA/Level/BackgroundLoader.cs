using UnityEngine;

namespace TORVATIA.Level {
    /// <summary>
    /// The level's background layers. When a level map is in, each layer takes the sprite its
    /// level configuration names.
    /// </summary>
    public class BackgroundLoader : MonoBehaviour {

        [SerializeField]
        private tk2dBaseSprite md1SlicedSprite, md1Sprite, md2SlicedSprite, md2Sprite, md3SlicedSprite, md3Sprite, skyObjectSprite, skySlicedSprite;

        private void OnEnable() {
            LevelInitial.LevelMapWasInit += loadBackground;
        }

        private void OnDisable() {
            LevelInitial.LevelMapWasInit -= loadBackground;
        }

        private void loadBackground(LevelInitial level) {
            RC.DataItem.LevelConfigurations config = CoreDataShop.LevelConfig;
            setSprite(md1SlicedSprite, config.IdMd1SlicedSprite);
            setSprite(md1Sprite, config.IdMd1Sprite);
            setSprite(md2SlicedSprite, config.IdMd2SlicedSprite);
            setSprite(md2Sprite, config.IdMd2Sprite);
            setSprite(md3SlicedSprite, config.IdMd3SlicedSprite);
            setSprite(md3Sprite, config.IdMd3Sprite);
            setSprite(skyObjectSprite, config.IdSkyObjectSprite);
            setSprite(skySlicedSprite, config.IdSkySlicedSprite);
        }

        /// <summary>
        /// A layer the scene does not have is skipped.
        /// </summary>
        private static void setSprite(tk2dBaseSprite sprite, int spriteId) {
            if (sprite != null) {
                sprite.SetSprite(spriteId);
            }
        }
    }
}
