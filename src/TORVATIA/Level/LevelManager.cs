/*
 * Starts loading level content from Awake, but only when a BackgroundLoader is assigned. The
 * coroutine clears the shared level config, asks the current game mode for an AsyncOperation,
 * waits for it and then initializes DOTween.
 */
using System;
using System.Collections;
using TORVATIA.UI;
using UnityEngine;

namespace TORVATIA.Level {
    public class LevelManager : MonoBehaviour {

        [SerializeField]
        private BackgroundLoader bgLoader;

        private void Awake()
        {
            if (bgLoader != null) {
                StartCoroutine("loadLevelContent");
            }            
        }

        private IEnumerator loadLevelContent() {
            if (bgLoader != null) {
                // Clears the config left by the previous level until a LevelInitial Awake assigns
                // a new one.
                CoreDataShop.LevelConfig = null;
            }
            
            if (SplashDevMenu.isLogDebugInfo) {
                    Debug.Log("LevelManager.loadLevelContent : mode " + CoreData.gameMode.Id 
                            + " start load level with ID: " + CoreData.CurrentLevel.levelID);
            }
            AsyncOperation asyncOp = null;
            try
            {
                asyncOp = CoreData.gameMode.LoadLevel();
            }
            catch (Exception ex) {
                Debug.LogError("LevelManager.loadLevelContent : Cant load level by ID: " + CoreData.CurrentLevel.levelID
                        + " and name: " + CoreData.CurrentLevel.levelName + " " + ex.Message );
            }
            // If LoadLevel threw, asyncOp is null and this waits one frame instead of waiting for
            // the load.
            yield return asyncOp;
            if (SplashDevMenu.isLogDebugInfo) {
                Debug.Log("LevelManager.loadLevelContent : complete load level with ID: " 
                        + CoreData.CurrentLevel.levelID);
            }
            DG.Tweening.DOTween.Init();
        }
    }
}
