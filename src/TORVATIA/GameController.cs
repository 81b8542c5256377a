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

        /// <summary>
        /// A controller acts only on the state changes made after it started, so a game scene
        /// loaded during a run or a restart does not act on that state again.
        /// </summary>
        private void Awake()
        {
            lastGameState = CoreData.gameState;
        }

        private void OnEnable()
        {
            SplashLevelEnd.OnCheckpointStartLoading += checkpointStartLoading;
            BtnPause.OnButtonClick += btnPauseClick;
            BtnMainMenu.OnButtonClick += btnMainMenuClick;
            BtnReset.OnButtonClick += btnResetClick;
        }

        private void OnDisable()
        {
            SplashLevelEnd.OnCheckpointStartLoading -= checkpointStartLoading;
            BtnPause.OnButtonClick -= btnPauseClick;
            BtnMainMenu.OnButtonClick -= btnMainMenuClick;
            BtnReset.OnButtonClick -= btnResetClick;
            CoreData.gameMode.ChallengeMissionOnDisable();
        }

        /// <summary>
        /// The game mode's panel starts once GameModeManager's Awake has set its groups.
        /// </summary>
        private void Start()
        {
            CoreData.gameMode.OnEnable();
            CoreData.gameMode.ChallengeMissionOnEnable();
        }

        /// <summary>
        /// A run that starts starts the game mode's run; when the run reaches the finish the game
        /// mode finishes, the finish screen opens and the run's experience is added; a failure
        /// opens the fail screen; a restart restarts the game mode; the main menu closes the
        /// level-end screens.
        /// </summary>
        private void Update()
        {
            CoreData.gameMode.ChallengeMissionUpdate();
            if (CoreData.gameState == lastGameState)
                return;
            lastGameState = CoreData.gameState;
            switch (lastGameState)
            {
                case CoreData.GameState.startGame:
                    CoreData.gameMode.StartGame();
                    break;
                case CoreData.GameState.restart:
                    CoreData.gameMode.Restart();
                    break;
                case CoreData.GameState.mainMenu:
                    splashFinish.gameObject.SetActive(false);
                    splashLevelEnd.gameObject.SetActive(false);
                    break;
                case CoreData.GameState.finish:
                    CoreData.gameMode.Finish();
                    // The screen takes the experience it shows before it is added.
                    splashFinish.gameObject.SetActive(true);
                    CoreData.gameMode.AddExperienceByLevel();
                    break;
                case CoreData.GameState.fuelEmpty:
                case CoreData.GameState.pilotDown:
                case CoreData.GameState.timeIsOwer:
                case CoreData.GameState.criticalAltitude:
                    StartCoroutine("showSplashLevelEnd");
                    break;
            }
        }

        private void btnPauseClick(object sender)
        {
            CoreData.gameMode.Pause();
        }

        private void btnMainMenuClick(object sender)
        {
            CoreData.gameMode.ToMainMenu();
            CoreData.gameState = CoreData.GameState.mainMenu;
        }

        private void btnResetClick(object sender)
        {
            CoreData.gameState = CoreData.GameState.restart;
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
