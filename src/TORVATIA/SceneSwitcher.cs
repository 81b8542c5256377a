using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace TORVATIA
{
    /// <summary>
    /// Switches scenes behind the cross-fade element, which covers the screen while a scene
    /// loads and fades out when the level is in.
    /// </summary>
    public static class SceneSwitcher
    {
        public enum Scene
        {
            Game,
        }

        public enum CrossFadeState
        {
            Off,
            On,
            FadeIn,
        }

        public static CrossFadeState CrossFade { get; private set; }

        /// <summary>
        /// Covers the screen and loads the scene, by its name, from a coroutine of the caller.
        /// </summary>
        public static void SwitchToScene(Scene scene, MonoBehaviour caller)
        {
            TurnOnCrossFadeElement();
            caller.StartCoroutine(loadScene(scene));
        }

        private static IEnumerator loadScene(Scene scene)
        {
            Debug.Log("SceneSwitcher.SwitchToScene : " + scene);
            yield return SceneManager.LoadSceneAsync(scene.ToString());
        }

        public static void TurnOnCrossFadeElement()
        {
            CrossFade = CrossFadeState.On;
        }

        public static void TurnOffCrossFadeElement()
        {
            CrossFade = CrossFadeState.Off;
        }

        public static void StartFadeInAnimation()
        {
            CrossFade = CrossFadeState.FadeIn;
        }
    }
}
