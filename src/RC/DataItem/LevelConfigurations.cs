/*
 * Snapshots the eight sprite ids of a LevelInitial's config into readonly fields at construction,
 * so later changes to that config are not seen here.
 */
using TORVATIA.Level;

namespace RC.DataItem
{
    /// <summary>
    /// The loaded level's background sprite ids, copied from its LevelInitial's config, so they
    /// stay when the scene object goes.
    /// </summary>
    public class LevelConfigurations
    {
        public readonly int IdMd1SlicedSprite;
        public readonly int IdMd1Sprite;
        public readonly int IdMd2SlicedSprite;
        public readonly int IdMd2Sprite;
        public readonly int IdMd3SlicedSprite;
        public readonly int IdMd3Sprite;
        public readonly int IdSkyObjectSprite;
        public readonly int IdSkySlicedSprite;

        public LevelConfigurations(LevelInitial levelInitial)
        {
            // Config is read once; a null levelInitial throws NullReferenceException at this line.
            LevelConfig config = levelInitial.Config;
            IdMd1SlicedSprite = config.IdMd1SlicedSprite;
            IdMd1Sprite       = config.IdMd1Sprite;
            IdMd2SlicedSprite = config.IdMd2SlicedSprite;
            IdMd2Sprite       = config.IdMd2Sprite;
            IdMd3SlicedSprite = config.IdMd3SlicedSprite;
            IdMd3Sprite       = config.IdMd3Sprite;
            IdSkyObjectSprite = config.IdSkyObjectSprite;
            IdSkySlicedSprite = config.IdSkySlicedSprite;
        }
    }
}
