/*
 * Runs each play session of a floor-climbing game in Unity. It clears leftover level objects,
 * loads a level through the floor manager, and then steps the player, camera, special units and
 * powerup collisions from FixedUpdate according to the static CurrentState. Touches and keys in
 * Update make the player jump. SetFloor takes each floor the player reaches and uses it to track
 * the run's highest floor as the score, raise Time.timeScale, play highscore effects, and have the
 * floor manager append or recycle floors. Falling out of bounds gives an instant reset below floor
 * 20; otherwise a short PRE_GAME_OVER phase leads to game over with at most one continue per level
 * load.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using LocalizedText;
using System;
using System.Collections.Generic;
using Belravio.Audio;
using Belravio;
using UnityEngine.EventSystems;
using TapticPlugin;

public class GameController : MonoBehaviour
{
    #region Definitions
    // Constants
    public const int MAX_FLOOR_DIFFERENCE = 3;
    public const int SPEED_INCREASE_BASE_FLOOR = 150;
    #endregion

    #region Parameters
    // Prefabs
    public GameObject FloorPrefab;

    // External objects
    public Text CurrentScoreText;
    public FloorManager floorManager;
    public GameOverCanvasController gameOverCanvas;
    /// <summary>
    /// Static, so it keeps its value across scene loads and other classes can read it; FixedUpdate
    /// switches on it every physics step.
    /// </summary>
    public static GameState CurrentState = GameState.RUNNING;
    public CameraController cameraController;
    public PlayerController playerController;
    public PauseController pauseController;
    public SE HighscoreSe;

    // Singletons
    public static GameController Instance;
    #endregion

    #region Internal Parameters
    /// <summary>
    /// Floor most recently passed to SetFloor or BoostStartSetFloor.
    /// </summary>
    FloorController currentFloor;
    /// <summary>
    /// Highest floor number reached in the current run and the number shown as the score; ResetGame
    /// sets it to 0 and ContinueGameClicked overwrites it with the continue floor.
    /// </summary>
    int maxFloor;
    int levelCounter;
    /// <summary>
    /// Collects deltaTime only while in PRE_GAME_OVER and is cleared when game over begins.
    /// </summary>
    float preGameOverTimer;
    /// <summary>
    /// Time.realtimeSinceStartup at the last ResetGame.
    /// </summary>
    float gameStartTime;
    /// <summary>
    /// Length in real seconds of the last finished run, written when PRE_GAME_OVER ends.
    /// </summary>
    public static float GamePlayTime;
    /// <summary>
    /// Set true before each CheckAchievements call and cleared by achievementsFinishedCallback;
    /// while set, fixedUpdateRunning does not move the player or camera and GAME_OVER_ACHIEVEMENTS
    /// does not advance.
    /// </summary>
    bool waitingForAchievements;
    /// <summary>
    /// True while the top menu shows before the first jump of a run; ResetGame sets it again for
    /// each new run.
    /// </summary>
    bool topScreenVisible;
    /// <summary>
    /// Count reported by the last achievement check; only zero or less lets the review dialog be
    /// considered.
    /// </summary>
    int achievementCount;
    /// <summary>
    /// Units stepped on every running fixed step; LoadLevel replaces the list and ResetGame resets
    /// each entry.
    /// </summary>
    List<SpecialUnitInterface> specialUnits = new List<SpecialUnitInterface>();
    /// <summary>
    /// Each entry is tested against the player every running fixed step; cleared whenever a level
    /// is reloaded.
    /// </summary>
    List<PowerupInterface> powerupUnits = new List<PowerupInterface>();
    TimeSpan boostStartRemainingTime;
    int appendLevelCounter;
    int showReviewCounter;
    #endregion

    #region Link and Reward IDs
    /// <summary>
    /// Passed to the native review dialog.
    /// </summary>
    string appId = "YOUR_APP_ID";
    #endregion

    #region Debug Parameters
    /// <summary>
    /// When true, InitGame goes through DebugStart instead of loading a starter level; only the
    /// debug buttons set it.
    /// </summary>
    bool debugMode = false;
    int debugCounter = 0;
    float debugCycleCount = 100f;
    float debugElapsedTime = 0f;
    float debugLongestUpdate = 0f;
    #endregion

    /// <summary>
    /// It is also restored by NextLevelClicked and cleared by ContinueGameClicked or by
    /// PlayerOutOfBounds when the floor manager reports no safe place to continue, so it allows one
    /// continue per level load.
    /// </summary>
    public bool ContinueAvailable { get; private set; }  // This gets initiated in InitGame

    #region Unity Callbacks
    /// <summary>
    /// Awake runs before this object's Start, so the settings sub menu flag is off before the game
    /// is set up.
    /// </summary>
    void Awake()
    {
        // Initialize UI elements
        SettingsModel.Instance.ShowSettingsSubMenu.Value = false;
    }

    void Start ()
    {
        Instance = this;

        UnlockManager.Instance.SetBackgroundSkinColor();

        // LevelsManager.Init must run before InitGame, which resets the levels manager and draws a
        // starter level from it.
        LevelsManager.Instance.Init();
        InitGame();
        TouchManager.Instance.RegisterCallback(OnAndroidBackButton);        // Fired when the Android back button has been pressed, or the escape key on desktop

        // The gate is raised before the check starts, so a callback that fires immediately still
        // clears it; until then fixedUpdateRunning holds the player and camera.
        waitingForAchievements = true;
        UnlockManager.Instance.CheckAchievements(achievementsFinishedCallback);

        AudioManager.Instance.PlayBGM(BGM.bgm_1);
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Full restart. Removes all tagged level objects, resets the gondola counter and powerups,
    /// grants a continue, resets the levels manager, and loads either the debug level or a starter
    /// level; LoadLevel then calls ResetGame. Floors are returned through FloorController.Remove,
    /// while the other objects are destroyed.
    /// </summary>
    public void InitGame()
    {
        // Destroy all the floor objects
        GameObject[] floors = GameObject.FindGameObjectsWithTag("FloorPrefab");
        for (int i = 0; i < floors.Length; i++)
        {
            floors[i].GetComponent<FloorController>().Remove();
        }

        // Destroy all the platform objects
        GameObject[] platforms = GameObject.FindGameObjectsWithTag("Platform");
        for (int i = 0; i < platforms.Length; i++)
        {
            Destroy(platforms[i]);
        }

        // Destroy safety zone markers
        GameObject[] markers = GameObject.FindGameObjectsWithTag("SafetyZoneMarker");
        for (int i = 0; i < markers.Length; i++)
        {
            Destroy(markers[i]);
        }

        // Destroy average markers
        GameObject[] averageMarkers = GameObject.FindGameObjectsWithTag("AverageMarker");
        for (int i = 0; i < averageMarkers.Length; i++)
        {
            Destroy(averageMarkers[i]);
        }

        // Destroy highscore explosions
        GameObject[] explosionBursts = GameObject.FindGameObjectsWithTag("HighscoreExplosion");
        for (int i = 0; i < explosionBursts.Length; i++)
        {
            Destroy(explosionBursts[i]);
        }

        GameObject[] perpetualBursts = GameObject.FindGameObjectsWithTag("HighscorePerpetual");
        for (int i = 0; i < perpetualBursts.Length; i++)
        {
            Destroy(perpetualBursts[i]);
        }

        // Static counter, so it has to be zeroed here or it would carry over into the new level.
        UnitGondola.GondolaCounter = 0;
        powerupUnits.Clear();
        ContinueAvailable = true;

        LevelsManager.Instance.Reset();

        if (debugMode == true)
        {
            DebugStart();
        }
        else
        {
            // if boost start is activated, display boost start level, otherwise a random level
            TimeSpan timeSpan = DateTime.FromBinary(UnlockManager.Instance.gameData.BoostStartFinishTime) - DateTime.Now;
            Debug.Log("timespan: " + timeSpan.TotalSeconds);
            if (timeSpan.TotalSeconds > 0)
            {
                LoadLevel(LevelsManager.Instance.GetNextStarterLevelWithoutPowerups());
            }
            else
            {
                LoadLevel(LevelsManager.Instance.GetNextStarterLevel());
            }            

            // Stays true until the first touch, key or InitBoostStart hides the top screen.
            topScreenVisible = true;

            // Make the BANNER ads appear in the proper position
            if (UnlockManager.Instance.gameData.AdsOn)
            {
                AdManager.Instance.SetBannerAdPosition(AdCategory.banner, BannerAdPosition.Bottom);
                AdManager.Instance.ShowBannerAd(AdCategory.banner);
            }
        }
    }
    #endregion

    #region Public Callbacks and Methods
    /// <summary>
    /// Any pointer over UI, or any selected UI element, blocks all input for the frame, so a tap on
    /// a button does not also make a jump.
    /// </summary>
    private void Update()
    {
        // If the mouse (or a finger) is over a GUI element, return
        if ((EventSystem.current.IsPointerOverGameObject()) || (EventSystem.current.currentSelectedGameObject != null))
        {
            return;
        }

        if ((Input.touchCount > 0) && (CurrentState == GameState.RUNNING) && !EventSystem.current.IsPointerOverGameObject())
        {
            // Every touch that began this frame calls Jump, so two fingers landing in the same
            // frame give two jumps; only the first one hides the top screen and the banner.
            foreach (Touch touch in Input.touches)
            {
                if (touch.phase == TouchPhase.Began)
                {
                    // When the user is pressing down for the first time, hide the top screen
                    if (topScreenVisible)
                    {
                        topScreenVisible = false;
                        GameCanvasController.Instance.SetUiState(GameCanvasController.UI_STATE.GAME_MENU);
                        // Toggle Off BANNER ads
                        if (UnlockManager.Instance.gameData.AdsOn)
                        {
                            AdManager.Instance.HideBannerAd(AdCategory.banner);
                        }
                    }

                    playerController.Jump();
                }
            }
        }
        // pressing the R key restarts the game
        else if (Input.GetKeyDown(KeyCode.R))
        {
            InitGame();
        }
        // pressing the P key pauses the game
        else if (Input.GetKeyDown(KeyCode.P))
        {
            PauseGameClicked();
        }
        // pressing the N key loads the next level
        else if (Input.GetKeyDown(KeyCode.N))
        {
            NextLevelClicked();
        }
        else if (Input.anyKeyDown && ((CurrentState == GameState.RUNNING) && (!Input.GetKeyDown(KeyCode.Escape))))
        {
            // If the any key is pressed (except the Escape key), hide the top screen
            if (topScreenVisible)
            {
                topScreenVisible = false;
                GameCanvasController.Instance.SetUiState(GameCanvasController.UI_STATE.GAME_MENU);
            }

            playerController.Jump();
        }
    }

    void FixedUpdate()
    {
        // PAUSED, GAME_OVER and WATCHING_ADS (which has no case) all leave the simulation frozen.
        switch (CurrentState)
        {
            case GameState.RUNNING:
                fixedUpdateRunning();
                break;
            case GameState.PAUSED:
                break;
            case GameState.INSTANT_RESTART:
                fixedUpdateInstantRestart();
                break;
            case GameState.PRE_GAME_OVER:
                fixedUpdatePreGameOver();
                break;
            case GameState.GAME_OVER:
                break;
            case GameState.GAME_OVER_ACHIEVEMENTS:
                fixedUpdateGameOverAchievements();
                break;
        }
    }

    void fixedUpdateRunning()
    {
        if (topScreenVisible)
        {
            // Placed before the achievement gate, so the countdown is updated even while
            // achievements are still pending.
            updateBoostStartCountdown();
        }

        if (waitingForAchievements)
        {            
            return;
        }

        // The player is stepped before the camera on each fixed step.
        playerController.MyFixedUpdate();
        cameraController.MyFixedUpdate();

        foreach (SpecialUnitInterface unit in specialUnits)
        {
            unit.MyUpdate();
        }

        foreach (PowerupInterface powerup in powerupUnits)
        {
            playerController.checkPowerupCollisions(powerup);
        }
    }

    void updateBoostStartCountdown()
    {
    }

    /// <summary>
    /// The player keeps moving while the camera returns to its start; RUNNING resumes only on the
    /// step where MyResetCameraUpdate reports true.
    /// </summary>
    void fixedUpdateInstantRestart()
    {
        playerController.MyFixedUpdate();
        if (cameraController.MyResetCameraUpdate())
        {
            CurrentState = GameState.RUNNING;
        }
    }

    /// <summary>
    /// Lets the fall play out briefly before game over. Inside FixedUpdate, Time.deltaTime is the
    /// fixed step in scaled game time, so at timeScale 2 the half second passes in about 0.25 real
    /// seconds. Game over comes sooner if the player is more than 800 units to the side of the
    /// camera or more than 1100 below it; for example, a player 1200 below ends the phase on that
    /// step.
    /// </summary>
    void fixedUpdatePreGameOver()
    {
        playerController.MyFixedUpdate();
        Vector3 playerPosition = playerController.GetPosition();
        Vector3 cameraPosition = cameraController.gameObject.transform.position;

        preGameOverTimer = preGameOverTimer + Time.deltaTime;
        if ((preGameOverTimer > .5f) || (Mathf.Abs(playerPosition.x - cameraPosition.x) > 800f) || ((cameraPosition.y - playerPosition.y) > 1100f))
        {
            UnlockManager.Instance.IncrementPlayCount();
            // Play time is measured from gameStartTime, which ResetGame sets at the start of each
            // run.
            GamePlayTime = Time.realtimeSinceStartup - gameStartTime;
            preGameOverTimer = 0f;

            // With no continue left, the game over canvas shows while GAME_OVER_ACHIEVEMENTS waits
            // for the achievement check, which may then open the review prompt.
            if (!ContinueAvailable && !Constants.DEBUG_UNLIMITED_FREE_CONTINUES)
            {
                waitingForAchievements = true;
                UnlockManager.Instance.CheckAchievements(achievementsFinishedCallback);
                gameOverCanvas.Init(maxFloor);
                CurrentState = GameState.GAME_OVER_ACHIEVEMENTS;
            }
            else
            {
                // A continue is still possible, or free continues are enabled for debugging, so
                // the canvas goes straight to GAME_OVER without the achievement wait.
                gameOverCanvas.Init(maxFloor);
                CurrentState = GameState.GAME_OVER;                
            }
            // Raised after Init, which compares the score with the stored highscore.
            updateHighscore(maxFloor);
        }
    }

    /// <summary>
    /// Shared by the check started in Start, RestartGameClicked and game over; it stores the count
    /// and releases the gate.
    /// </summary>
    void achievementsFinishedCallback(int achievementCount)
    {
        waitingForAchievements = false;
        this.achievementCount = achievementCount;
    }

    /// <summary>
    /// Waits for the achievement callback. The review dialog is only considered when no continue is
    /// left, no new achievements were reported, and the stored ReviewVersion is below the remote
    /// one. The counter is incremented before the remote settings decide. The countdown and
    /// GAME_OVER follow in the same step without waiting for the dialog.
    /// </summary>
    void fixedUpdateGameOverAchievements()
    {
        if (!waitingForAchievements)
        {
            if (!ContinueAvailable && achievementCount <= 0 && (UnlockManager.Instance.gameData.ReviewVersion < RemoteSettingsManager.Instance.ReviewVersion))
            {
                bool showReviewDialog = RemoteSettingsManager.Instance.ShouldShowReviewDialog(++UnlockManager.Instance.gameData.ReviewDialogCounter);
                if (showReviewDialog)
                {
                    showReviewCounter = 0;
                    string title = SingletonTextSet.Instance.Text("review_dialog_title_android");
                    string text = SingletonTextSet.Instance.Text("review_dialog_text_android");
                    string oKButtonText = SingletonTextSet.Instance.Text("review_dialog_ok_button_android");
                    string cancelButtonText = SingletonTextSet.Instance.Text("review_dialog_cancel_button_android");

                    NativeUtilsPlugin.OpenReviewDialog(appId, title, text, oKButtonText, cancelButtonText, reviewDialogCallback);
                }
            }

            gameOverCanvas.StartCountingDown();
            CurrentState = GameState.GAME_OVER;
        }
    }

    /// <summary>
    /// Only a positive answer records the current remote version, which makes the version test in
    /// fixedUpdateGameOverAchievements fail until the remote version rises.
    /// </summary>
    void reviewDialogCallback(bool reviewed)
    {
        if (reviewed)
        {
            UnlockManager.Instance.gameData.ReviewVersion = RemoteSettingsManager.Instance.ReviewVersion;
        }
    }

    // Use a special method to availabiliy of the floors while BoostStart is in progress
    public void BoostStartSetFloor(FloorController newFloor)
    {
        // Does the same score and time scale update as SetFloor, but with no highscore effects, no
        // safety zone handling and no camera move, and it appends through AppendNonOffscreenFloors
        // instead of AutoAppendFloors.
        currentFloor = newFloor;
        maxFloor = Mathf.Max(maxFloor, currentFloor.FloorNumber);
        CurrentScoreText.text = maxFloor.ToString();
        Time.timeScale = GetTimeScale(currentFloor.FloorNumber);

        // Compares the gap between the highest built floor and the new floor with
        // CREATE_FLOOR_COUNT; with the highest floor at 120 and the new floor at 110, the gap of
        // 10 is what gets compared.
        if ((newFloor != null ) && ((floorManager.GetMaxFloorNumber() - newFloor.FloorNumber) < Constants.CREATE_FLOOR_COUNT))
        {
            appendNonOffscreenFloors();
        }
        else
        {
            // Cleanup old unnecessary floors which are beyond what will ever be seen
            int minFloorNumber = floorManager.GetMinFloorNumber();
            // Returns every floor more than 20 below the new one; with the lowest floor 25 and the
            // new floor 50, floors 25 to 29 go back. This happens only when no floors are
            // appended.
            for (int i = minFloorNumber; i < (newFloor.FloorNumber - 20); i++)
            {
                //Return unnecessary floors to floor pool
                floorManager.ReturnFloor(floorManager.GetFloor(i));
            }
        }
    }

    public void SetFloor(FloorController newFloor, float xPosition)
    {
        // A missing floor is handled as the player leaving the level.
        if (newFloor == null)    // This should never happen
        {
            PlayerOutOfBounds();
        }
        else
        {
            // Reads the SettingsModel highscore, which updateHighscore writes, and fires on each
            // new floor above both the run's maximum and that highscore, from floor 20 up.
            if ((newFloor.FloorNumber > maxFloor) && (newFloor.FloorNumber > SettingsModel.Instance.HighScore.Value) && (newFloor.FloorNumber >= 20))
            {
                NewHighscoreController.Instance.Show();
                CurrentScoreTextController.Instance.PlayAnimation();
            }

            // Check to see if the arrived floor is a "safety zone" floor, and update 
            if (FloorManager.IsFloorSafeyZone(newFloor) && (newFloor.FloorNumber > maxFloor) && (playerController.GetPowerupJumpSubstate() != PlayerController.SubState.JUMPING))
            {
                floorManager.SetArrivedAtSafetyZone(newFloor, xPosition);
            }

            if (newFloor.FloorNumber > maxFloor)
            {
                // Play highshore explosion if player reached new highscore
                if ((newFloor.FloorNumber == (UnlockManager.Instance.gameData.HighScore + 1) && newFloor.FloorNumber > 20) ||   // Later than floor 20, play the explosion AFTER the highscore is passed
                    (newFloor.FloorNumber == 20 && UnlockManager.Instance.gameData.HighScore < 20))                             // On floor 20, play an explosion when highscore was lower
                {
                    GameObject[] explosionBursts = GameObject.FindGameObjectsWithTag("HighscoreExplosion");
                    for (int i = 0; i < explosionBursts.Length; i++)
                    {
                        explosionBursts[i].GetComponent<HighscoreConfettiExplosionController>().Play();
                    }
                    // Perpetual highscore effects are destroyed at the same moment the explosions
                    // start.
                    GameObject[] perpetualBursts = GameObject.FindGameObjectsWithTag("HighscorePerpetual");
                    for (int i = 0; i < perpetualBursts.Length; i++)
                    {
                        perpetualBursts[i].GetComponent<HighscoreConfettiPerpetualController>().Destroy();
                    }
                    AudioManager.Instance.PlaySE(HighscoreSe);
                }
            }

            currentFloor = newFloor;
            // Falling back to a lower floor never lowers maxFloor, so the score keeps the best
            // floor of the run.
            maxFloor = Mathf.Max(maxFloor, currentFloor.FloorNumber);
            CurrentScoreText.text = maxFloor.ToString();
            Time.timeScale = GetTimeScale(currentFloor.FloorNumber);

            // Runs for every floor change, including drops to lower floors.
            cameraController.SetFloor(newFloor, xPosition);

            if ((newFloor != null) && ((floorManager.GetMaxFloorNumber() - newFloor.FloorNumber) < Constants.CREATE_FLOOR_COUNT))
            {
                appendFloors();
            }
            else
            {
                // Cleanup old unnecessary floors which are beyond what will ever be seen
                int minFloorNumber = floorManager.GetMinFloorNumber();

                for (int i = minFloorNumber; i < (newFloor.FloorNumber - 20); i++)
                {
                    //Return unnecessary floors to floor pool
                    floorManager.ReturnFloor(floorManager.GetFloor(i));
                }
            }
        }
    }

    /// <summary>
    /// Speeds the game up by 0.0005 per floor, capped at 2: floor 0 gives 1, floor 400 gives 1.2,
    /// and floor 2000 and above give 2.
    /// </summary>
    public static float GetTimeScale(int floorNumber)
    {
        float timeScale = Mathf.Min(1f + (floorNumber * 0.0005f), 2f);
        return timeScale;
    }

    public void PauseGameClicked()
    {
        // Toggles between RUNNING and PAUSED; in any other state the click does nothing.
        if (CurrentState == GameState.RUNNING)
        {
            pauseController.Show();
            CurrentState = GameState.PAUSED;
            AudioManager.Instance.PauseBGM();
        }
        else if (CurrentState == GameState.PAUSED)
        {
            pauseController.Hide();
            CurrentState = GameState.RUNNING;
            AudioManager.Instance.ResumeBGM();
        }
    }

    public void PauseGame()
    {
        // Only pauses and never resumes; used when the application is paused.
        if (CurrentState == GameState.RUNNING)
        {
            pauseController.Show();
            AudioManager.Instance.PauseBGM();
            CurrentState = GameState.PAUSED;
        }
    }

    public void ResumeGameClicked()
    {
        // Unlike PauseGameClicked, this does not call pauseController.Hide.
        if (CurrentState == GameState.PAUSED)
        {
            CurrentState = GameState.RUNNING;
            AudioManager.Instance.ResumeBGM();
        }
    }

    public void ContinueGameClicked()
    {
        // The continue floor is the base floor under the run's highest floor plus
        // SAFETY_INCREMENT.
        int continueFloorNumber = floorManager.GetBaseFloor(floorManager.GetFloor(maxFloor)).FloorNumber + Constants.SAFETY_INCREMENT;
        playerController.ContinueAtFloor(continueFloorNumber);
        CurrentScoreText.text = continueFloorNumber.ToString();
        CurrentState = GameState.RUNNING;
        // SetFloor runs while maxFloor still holds the old maximum, so a continue floor at or
        // below it triggers no highscore effects. The next line then overwrites maxFloor even when
        // the continue floor is lower.
        SetFloor(floorManager.GetFloor(continueFloorNumber), playerController.GetPosition().x);
        maxFloor = continueFloorNumber;
        gameOverCanvas.Hide();
        // Afterwards the next out-of-bounds ends in the GAME_OVER_ACHIEVEMENTS path.
        ContinueAvailable = false;

        UnlockManager.Instance.IncrementContinueCount();
    }

    public void RestartGameClicked()
    {
        gameOverCanvas.Hide();

        // Raised before InitGame so the new run holds the player until the achievement callback
        // arrives.
        waitingForAchievements = true;
        UnlockManager.Instance.CheckAchievements(achievementsFinishedCallback);

        InitGame();
    }

    // Reset game but don't reload Floors
    // instantReset parameter used for leaderboard trophy tracking
    public void ResetGame(bool instantReset)
    {
        // Saving the previous run's maxFloor as highscore must come before maxFloor is zeroed
        // further down.
        gameStartTime = Time.realtimeSinceStartup;
        updateHighscore(maxFloor);

        // If the top screen is visible, show it again
        topScreenVisible = true;
        GameCanvasController.Instance.SetUiState(GameCanvasController.UI_STATE.TOP_MENU);      
        CurrentScoreText.gameObject.SetActive(true);
        NewHighscoreController.Instance.Hide();

        if (instantReset) 
        {
            // Used for runs that ended below floor 20. The camera is not reset here;
            // fixedUpdateInstantRestart brings it back, and the banner stays hidden.
            CurrentState = GameState.INSTANT_RESTART;
            UnlockManager.Instance.IncrementGameOverBefore20Count();
        }
        else
        {
            CurrentState = GameState.RUNNING;
            cameraController.ResetGame();

            // Make the BANNER ads appear in the proper position
            if (UnlockManager.Instance.gameData.AdsOn)
            {
                AdManager.Instance.SetBannerAdPosition(AdCategory.banner, BannerAdPosition.Bottom);
                AdManager.Instance.ShowBannerAd(AdCategory.banner);
            }
        }

        playerController.Init(this, floorManager);
        maxFloor = 0;
        CurrentScoreText.text = "0";
        // Floor 0 brings the time scale back to 1 and places the camera there.
        SetFloor(floorManager.GetFloor(0), playerController.GetPosition().x);

        foreach (SpecialUnitInterface unit in specialUnits)
        {
            unit.Reset();
        }
    }

    // Load next level
    public void NextLevelClicked()
    {
        // Destroy floor objects
        GameObject[] floors = GameObject.FindGameObjectsWithTag("FloorPrefab");
        for (int i = 0; i < floors.Length; i++)
        {
            floors[i].GetComponent<FloorController>().Remove();
        }

        // Destroy all the platform objects
        GameObject[] platforms = GameObject.FindGameObjectsWithTag("Platform");
        for (int i = 0; i < platforms.Length; i++)
        {
            Destroy(platforms[i]);
        }

        // Destroy safety zone markers
        GameObject[] markers = GameObject.FindGameObjectsWithTag("SafetyZoneMarker");
        for (int i = 0; i < markers.Length; i++)
        {
            Destroy(markers[i]);
        }

        // Destroy average markers
        GameObject[] averageMarkers = GameObject.FindGameObjectsWithTag("AverageMarker");
        for (int i = 0; i < averageMarkers.Length; i++)
        {
            Destroy(averageMarkers[i]);
        }

        powerupUnits.Clear();
        ContinueAvailable = true;
        UnitGondola.GondolaCounter = 0;

        levelCounter++;
        // Wraps around: with 5 level assets the counter goes 0 to 4 and then back to 0.
        if (levelCounter >= GetComponent<LevelData>().LevelTextAssets.Length)
        {
            levelCounter = 0;
        }
        LoadLevel(LevelsManager.Instance.GetNextStarterLevel());
    }

    /// <summary>
    /// Hides the top screen the same way the first touch does, then hands boost start to the player
    /// and camera.
    /// </summary>
    public void InitBoostStart()
    {
        // If the top screen is visible, hide it
        if (topScreenVisible)
        {
            topScreenVisible = false;
            GameCanvasController.Instance.SetUiState(GameCanvasController.UI_STATE.GAME_MENU);

            // Switch off BANNER ads
            if (UnlockManager.Instance.gameData.AdsOn)
            {
                AdManager.Instance.HideBannerAd(AdCategory.banner);
            }
        }

        playerController.InitBoostStart();
        cameraController.InitBoostStart();        
    }

    public void EndBoostStart()
    {
        // Reset the timer to 10 minutes again
        UnlockManager.Instance.gameData.BoostStartFinishTime = DateTime.Now.AddMinutes(Constants.BOOST_START_TOTAL_TIME).ToBinary();
        Debug.Log("EndBoostStarget called. Setting BoostStartFinishTime to: " + DateTime.FromBinary(UnlockManager.Instance.gameData.BoostStartFinishTime));
    }

    public void AddSpecialUnit(SpecialUnitInterface unit)
    {
        // LoadLevel replaces this list, so units added before a level load are dropped.
        specialUnits.Add(unit);
    }

    public void RemoveSpecialUnit(SpecialUnitInterface unit)
    {
        // List.Remove removes the first match and does nothing if the unit is absent.
        specialUnits.Remove(unit);
    }

    /// bonusItems
    public void AddPowerup(PowerupInterface powerup)
    {
        powerupUnits.Add(powerup);
    }

    public void RemovePowerup(PowerupInterface powerup)
    {
        powerupUnits.Remove(powerup);
    }

    public void SetWatchingAds(bool watching)
    {
        // WATCHING_ADS has no FixedUpdate case, so the game is frozen; leaving always sets
        // RUNNING, whatever the state was before.
        if (watching)
        {
            CurrentState = GameState.WATCHING_ADS;
        }
        else
        {
            CurrentState = GameState.RUNNING;
        }
    }
    #endregion

    public void PlayerOutOfBounds()
    {
        // Below floor 20 the run restarts at once, with no game over screen and no play count.
        if (maxFloor < 20)
        {
            ResetGame(true); 
        }
        else
        {
            if (!floorManager.SafeToContinue(maxFloor))
            {
                ContinueAvailable = false;
            }

            TapticManager.Notification(NotificationFeedback.Error);

            // fixedUpdatePreGameOver then lets the fall continue until game over.
            CurrentState = GameState.PRE_GAME_OVER;
        }
    }

    #region Private methods
    void updateHighscore(int score)
    {
        // Never lowers the stored highscore.
        SettingsModel.Instance.HighScore.Value = Mathf.Max(SettingsModel.Instance.HighScore.Value, score);
    }

    void LoadLevel(Level level, bool debugMode = false)
    {
        // A fresh list is made before the floors are built for this level.
        specialUnits = new List<SpecialUnitInterface>();
        int minFloorNumber = 0;       

        // if boost start is activated, set the minFloorNumber
        TimeSpan timeSpan = DateTime.FromBinary(UnlockManager.Instance.gameData.BoostStartFinishTime) - DateTime.Now;
        if (timeSpan.TotalSeconds > 0)
        {
            // During the boost window, floors start from a number derived from the stored
            // highscore.
            minFloorNumber = Helper.GetBoostStartFloorNumber(UnlockManager.Instance.gameData.HighScore);
        }
        floorManager.InitFloors(level, minFloorNumber);

        playerController.Init(this, floorManager);
        cameraController.SetFloor(floorManager.GetFloor(0), 0f);
        // ResetGame(false) sets RUNNING, resets the camera and shows the banner when ads are on.
        ResetGame(false);
    }

    void appendFloors()
    {
        floorManager.AutoAppendFloors();
    }

    void appendNonOffscreenFloors()
    {
        floorManager.AppendNonOffscreenFloors();
    }

    public bool TopScreenVisible()
    {
        return topScreenVisible;
    }

    // Pause the game when the application is paused during play
    void OnApplicationPause(bool pause)
    {
        // Only pauses during play; PauseGame itself ignores any state other than RUNNING.
        if (pause)
        {
            if (!topScreenVisible)
            {
                PauseGame();

            }
        }
    }

    // Return false if the event cannot be processed
    bool OnAndroidBackButton()
    {
        // Registered with TouchManager in Start; during play it toggles pause, and on the top
        // screen it does nothing.
        if (!topScreenVisible)
        {
            PauseGameClicked();

            return false;
        }
        return false;
    }
    #endregion

    #region DebugMode Methods
    public void DebugModeButtonClicked()
    {
        // Both debug buttons take the same path: InitGame sees debugMode and calls DebugStart.
        debugMode = true;
        InitGame();
    }

    public void DebugOptionsClicked()
    {
        debugMode = true;
        InitGame();
    }

    /// <summary>
    /// Clears floors, markers and platforms, then loads the level DebugManager currently holds.
    /// </summary>
    public void DebugStart()
    {
        // destroy floor objects
        GameObject[] floors = GameObject.FindGameObjectsWithTag("FloorPrefab");
        for (int i = 0; i < floors.Length; i++)
        {
            floors[i].GetComponent<FloorController>().Remove();
        }

        // destroy safety zone markers
        GameObject[] markers = GameObject.FindGameObjectsWithTag("SafetyZoneMarker");
        for (int i = 0; i < markers.Length; i++)
        {
            Destroy(markers[i]);
        }

        // destroy platform objects
        GameObject[] platforms = GameObject.FindGameObjectsWithTag("Platform");
        for (int i = 0; i < platforms.Length; i++)
        {
            Destroy(platforms[i]);
        }

        CurrentState = GameState.PAUSED;
        powerupUnits.Clear();
        cameraController.DebugReset();
        LoadLevel(DebugManager.Instance.GetCurrentLevel(), true);
        updateHighscore(maxFloor);
        CurrentScoreText.gameObject.SetActive(true);
    }

    /// <summary>
    /// Builds the level by parsing the given text with LoadFloorsScript and loads it like a normal
    /// level.
    /// </summary>
    public void InitDebugGameWithLevel(string textLevel)
    {
        // destroy floor objects
        GameObject[] floors = GameObject.FindGameObjectsWithTag("FloorPrefab");
        for (int i = 0; i < floors.Length; i++)
        {
            floors[i].GetComponent<FloorController>().Remove();
        }

        // destroy platform objects
        GameObject[] platforms = GameObject.FindGameObjectsWithTag("Platform");
        for (int i = 0; i < platforms.Length; i++)
        {
            Destroy(platforms[i]);
        }

        // destroy safety zone markers
        GameObject[] markers = GameObject.FindGameObjectsWithTag("SafetyZoneMarker");
        for (int i = 0; i < markers.Length; i++)
        {
            Destroy(markers[i]);
        }

        CurrentState = GameState.PAUSED;
        powerupUnits.Clear();
        cameraController.DebugReset();
        LoadLevel(LoadFloorsScript.ParseFloors(textLevel));
        updateHighscore(maxFloor);
    }
    #endregion
}
