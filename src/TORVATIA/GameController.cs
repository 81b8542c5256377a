using System.Collections;
using RC.CarElement;
using TORVATIA.UI;
using UnityEngine;

namespace TORVATIA
{
    /// <summary>
    /// The race's controller, on the game mode manager's object: the race buttons, the part
    /// prefabs, the level-end screens opened as the run ends, the restart from a checkpoint and
    /// the fail screen shown again after a refuel that came too late.
    /// </summary>
    public class GameController : MonoBehaviour
    {
        /// <summary>
        /// The fail screen waits this long before it shows again, so the crash is seen first.
        /// </summary>
        private const float SPLASH_LEVEL_END_DELAY = 1f;

        /// <summary>
        /// True while the fail screen waits to be shown again.
        /// </summary>
        public static bool needActiveSplashEnd;

        private static GameController instance;

        private CoreData.GameState lastGameState;

        public SimpleBtn BtnPause;
        public SimpleBtn BtnMainMenu;
        public SimpleBtn BtnReset;
        public ShadowTextMesh RestartPriceMesh;
        public PartManager partManager = new PartManager();

        [SerializeField]
        private SplashFinish splashFinish;
        [SerializeField]
        private SplashLevelEnd splashLevelEnd;
        /// <summary>
        /// The rover's root, put back at a checkpoint on a restart from it.
        /// </summary>
        [SerializeField]
        private Transform rover;

        /// <summary>
        /// The scene's controller, searched for again after the cached one was destroyed.
        /// </summary>
        public static GameController Instance
        {
            get
            {
                if (instance == null)
                    instance = FindObjectOfType<GameController>();
                return instance;
            }
        }

        private void OnEnable()
        {
            SplashLevelEnd.OnCheckpointStartLoading += checkpointStartLoading;
        }

        private void OnDisable()
        {
            SplashLevelEnd.OnCheckpointStartLoading -= checkpointStartLoading;
        }

        /// <summary>
        /// A run that starts starts the game mode's run; when the run reaches the finish the game
        /// mode finishes and the finish screen opens; a failure opens the fail screen.
        /// </summary>
        private void Update()
        {
            if (CoreData.gameState == lastGameState)
                return;
            lastGameState = CoreData.gameState;
            switch (lastGameState)
            {
                case CoreData.GameState.startGame:
                    CoreData.gameMode.StartGame();
                    break;
                case CoreData.GameState.finish:
                    CoreData.gameMode.Finish();
                    splashFinish.gameObject.SetActive(true);
                    break;
                case CoreData.GameState.fuelEmpty:
                case CoreData.GameState.pilotDown:
                case CoreData.GameState.timeIsOwer:
                case CoreData.GameState.criticalAltitude:
                    StartCoroutine("showSplashLevelEnd");
                    break;
            }
        }

        /// <summary>
        /// Puts the rover at the checkpoint; each restart from it counts as one more try there.
        /// </summary>
        private void checkpointStartLoading(CheckPoint checkPoint)
        {
            checkPoint.countOfTry++;
            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("GameController.checkpointStartLoading : " + checkPoint.name + " try " + checkPoint.countOfTry);

            if (rover == null)
            {
                Debug.LogWarning("GameController.checkpointStartLoading : no rover to put back");
                return;
            }
            rover.position = checkPoint.transform.position;
        }

        private IEnumerator showSplashLevelEnd()
        {
            needActiveSplashEnd = true;
            yield return new WaitForSeconds(SPLASH_LEVEL_END_DELAY);

            needActiveSplashEnd = false;
            if (SplashDevMenu.isLogDebugInfo)
                Debug.Log("GameController.showSplashLevelEnd : state " + CoreData.gameState);
            splashLevelEnd.gameObject.SetActive(true);
        }
    }
}
