/*
 * Sets up a loaded level from the scene side. On Awake it publishes itself as the static Instance,
 * creates CoreDataShop.LevelConfig from itself, copies the config's top and bottom altitudes into
 * CarBlackBox, sets Physics2D gravity and then fires LevelMapWasInit. Gravity comes from the
 * LevelInfo registered for the current level, except on the tournament level. Instance and WasInit
 * reach this setup only while the component is enabled, because disabling or destroying it clears
 * the static reference.
 */
using System;
using RC.DataItem;
using TORVATIA.UI;
using UnityEngine;

namespace TORVATIA.Level {
    public class LevelInitial : MonoBehaviour {

        [SerializeField]
        private LevelConfig config;

        private bool wasInit;

        private static readonly float DEFAULT_GRAVITATION = 9.8f;

        /// <summary>
        /// Starts as an empty delegate so it can be invoked when there are no subscribers.
        /// </summary>
        public static Action<LevelInitial> LevelMapWasInit = delegate {};

        private static LevelInitial levelInitial = null;

        public LevelConfig Config {
            get {
                return this.config;
            }
        }

        public static LevelInitial Instance {
            get {
                return LevelInitial.levelInitial;
            }
        }

        /// <summary>
        /// Reports false when no instance is active. Subscribers called from LevelMapWasInit also
        /// see false, because wasInit is set only after the event returns.
        /// </summary>
        public static bool WasInit {
            get {
                if (levelInitial == null) {
                    return false;
                }
                return levelInitial.wasInit;
            }
        }

        private void Awake() {
            LevelInitial.levelInitial = this;
            if (SplashDevMenu.isLogDebugInfo) {
                Debug.Log("LevelInitial.Awake : id " + CoreData.CurrentLevel.levelID);
            }
            // создаем настройки локации
            CoreDataShop.LevelConfig = new LevelConfigurations(this);
            if (SplashDevMenu.isLogDebugInfo) {
                Debug.Log("LevelInitial.Awake : IdMd1SlicedSprite: id " + CoreDataShop.LevelConfig.IdMd1SlicedSprite);
            }
            if (SplashDevMenu.isLogDebugInfo) {
                Debug.Log("LevelInitial.Awake : IdMd1Sprite: id " + CoreDataShop.LevelConfig.IdMd1Sprite);
            }
            if (SplashDevMenu.isLogDebugInfo) {
                Debug.Log("LevelInitial.Awake : IdMd2SlicedSprite: id " + CoreDataShop.LevelConfig.IdMd2SlicedSprite);
            }
            if (SplashDevMenu.isLogDebugInfo) {
                Debug.Log("LevelInitial.Awake : IdMd2Sprite: id " + CoreDataShop.LevelConfig.IdMd2Sprite);
            }
            if (SplashDevMenu.isLogDebugInfo) {
                Debug.Log("LevelInitial.Awake : IdMd3SlicedSprite: id " + CoreDataShop.LevelConfig.IdMd3SlicedSprite);
            }
            if (SplashDevMenu.isLogDebugInfo) {
                Debug.Log("LevelInitial.Awake : IdMd3Sprite: id " + CoreDataShop.LevelConfig.IdMd3Sprite);
            }
            if (SplashDevMenu.isLogDebugInfo) {
                Debug.Log("LevelInitial.Awake : IdSkyObjectSprite: id " + CoreDataShop.LevelConfig.IdSkyObjectSprite);
            }
            if (SplashDevMenu.isLogDebugInfo) {
                Debug.Log("LevelInitial.Awake : IdSkySlicedSprite: id " + CoreDataShop.LevelConfig.IdSkySlicedSprite);
            }
            // The current level's numeric ID is cast to LevelName so its LevelInfo can be looked
            // up.
            LevelName name = (LevelName)CoreData.CurrentLevel.levelID;
            if (SplashDevMenu.isLogDebugInfo) {
                Debug.Log("LevelInitial.Awake : name " + name);
            }
            if (SplashDevMenu.isLogDebugInfo) {
                Debug.Log("LevelInitial.Awake : LevelTopPosition " + this.Config.LevelTopPosition);
            }
            if (SplashDevMenu.isLogDebugInfo) {
                Debug.Log("LevelInitial.Awake : LevelBottomPosition " + this.Config.LevelBottomPosition);
            }
            CarBlackBox.TopCriticalAltitude = this.Config.LevelTopPosition;
            CarBlackBox.BottomCriticalAltitude = this.Config.LevelBottomPosition;

            // This fallback applies when no LevelInfo is registered for this name, for instance if
            // that component has not run its Awake yet; the tournament case then overrides both
            // sources.
            float gravitation = LevelInitial.DEFAULT_GRAVITATION;
            if (CoreDataShop.AllLevelsInfo.ContainsKey(name)) {
                gravitation = CoreDataShop.AllLevelsInfo[name].GravityForce;
            }
            if (name == LevelName.Tournament) {
                gravitation = CoreDataSocial.Tournament.tournamentData.Gravity;
            }
            if (SplashDevMenu.isLogDebugInfo) {
                Debug.Log("LevelInitial.Awake : gravity " + gravitation);
            }
            // Gravity points down the Y axis: a value of 9.8 gives (0, -9.8).
            Physics2D.gravity = new Vector2(0f, -1f * gravitation);

            if (SplashDevMenu.isLogDebugInfo) {
                Debug.Log("LevelInitial.Awake : send event LevelMapWasInit(this);");
            }
            LevelInitial.LevelMapWasInit(this);
            this.wasInit = true;

            // A total race count of exactly one switches the cross-fade element off; any other
            // count plays the fade-in.
            if (CoreData.MainData.TotalRaceCount == 1) {
                SceneSwitcher.TurnOffCrossFadeElement();
            } else {
                SceneSwitcher.StartFadeInAnimation();
            }
        }

        private void OnDestroy() {
            LevelInitial.levelInitial = null;
        }

        /// <summary>
        /// Clearing the instance here as well means WasInit reads false while the component is
        /// disabled, not only after it is destroyed.
        /// </summary>
        private void OnDisable() {
            LevelInitial.levelInitial = null;
        }
    }
}
