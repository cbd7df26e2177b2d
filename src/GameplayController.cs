/*
 * Runs one level of play. Start reads the chosen level and vehicle indices from PlayerPrefs, keeps
 * only that level's object, and spawns the player car and the AI cars. It then shows checkpoints
 * one at a time and steers every AI car toward the active one. Each pickup raises a counter, and
 * Update turns the counters into a win or a loss two seconds later, while an optional time limit
 * ends the level through VerifyLevelCompleteState. InitiateLevel must run first because the other
 * steps read _selectedLevel, and AI cars are cached before the first checkpoint sets their target.
 * A win stores unlock progress under one global PlayerPrefs key.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class GameplayController : MonoBehaviour
{
    public static GameplayController Instance
    {
        get;
        set;
    }

    public LevelInfo[] levels;

    public GameObject[] _playerVehicles;

    public RCC_Camera _playerRccCamera;

    private RCC_AICarController[] _aiVehicles;

    private LevelInfo _selectedLevel;

    private GameObject _selectedPlayerVehicle;

    [HideInInspector]
    public int _pickedCheckpoints;

    [HideInInspector]
    public int _playerPickedCheckpoints;

    private int _currentActiveCheckpoint;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Debug.LogError("Another instance of GameplayManager is already present in the game");
        }
    }

    private void Start()
    {
        InitiateLevel(RememberSelectedLevel());
        InitiatePlayerVehicle(RememberSelectedVehicle());
        InitiateAIVehicles();

        // Index 0 is read directly, so the selected level needs at least one checkpoint; this
        // first activation also gives the AI cars their first target.
        ActivateCheckpoint(_selectedLevel._checkpoints[_currentActiveCheckpoint]);
    }

    private void Update()
    {
        // Win is tested before loss, so if both counters reach the total in the same frame only
        // LevelCompleted is scheduled. IsInvoking stops the 2-second call from being queued again
        // every frame; with 5 checkpoints, reaching 5 schedules it once.
        if (!_selectedLevel._isCompleted && _playerPickedCheckpoints >= _selectedLevel._checkpoints.Length)
        {
            if (!IsInvoking("LevelCompleted"))
                Invoke("LevelCompleted", 2f);
        }
        else if (!_selectedLevel._isCompleted && _pickedCheckpoints >= _selectedLevel._checkpoints.Length)
        {
            if (!IsInvoking("LevelFailed"))
                Invoke("LevelFailed", 2f);
        }
    }

    /// <summary>
    /// Returns the stored level index, or 0 when the key was never written; LevelCompleted also
    /// calls it to decide on unlocking.
    /// </summary>
    public int RememberSelectedLevel()
    {
        if (PlayerPrefs.HasKey("SELECTED_LEVEL"))
        {
            return PlayerPrefs.GetInt("SELECTED_LEVEL");
        }
        else
        {
            return 0;
        }
    }

    public int RememberSelectedVehicle()
    {
        if (PlayerPrefs.HasKey("SELECTED_VEHICLE"))
        {
            return PlayerPrefs.GetInt("SELECTED_VEHICLE");
        }
        else
        {
            return 0;
        } 
    }

    private void DeactivateAllLevels()
    {
        foreach (LevelInfo level in levels)
        {
            level.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// levelIndex must be within levels, or every level object is destroyed and _selectedLevel
    /// stays null. Unchosen levels are destroyed rather than hidden, so their checkpoints and spawn
    /// points leave the scene.
    /// </summary>
    public void InitiateLevel(int levelIndex)
    {
        for (int i = 0; i < levels.Length; i++)
        {
            if (i == levelIndex)
            {
                _selectedLevel = levels[i];
                levels[i].gameObject.SetActive(true);
            }
            else
            {
                Destroy(levels[i].gameObject);
            }
        }

        // Checkpoints start hidden; Start and OnCheckpointPickedListener show them one by one in
        // array order.
        if (_selectedLevel._checkpoints.Length > 0)
        {
            foreach(Checkpoint cp in _selectedLevel._checkpoints)
            {
                cp.gameObject.SetActive(false);
            }
        }
        
        // A time of zero or less schedules no timeout, though the UI timer is still started with
        // that value.
        if (_selectedLevel._levelTimeInSeconds > 0)
        {
            Invoke("VerifyLevelCompleteState", _selectedLevel._levelTimeInSeconds);
        }

        GameplayUIManager.Instance.StartTimer(_selectedLevel._levelTimeInSeconds);
        GameplayUIManager.Instance.UpdateTotalCheckpointsCount(_selectedLevel._checkpoints.Length);
        // _pickedCheckpoints is still 0 here, so the label reads "0 / total".
        GameplayUIManager.Instance.UpdateRemainingCheckpointsCount(_pickedCheckpoints);
    }

    public void InitiatePlayerVehicle(int vehicleIndex)
    {
        // vehicleIndex must be within _playerVehicles; the car appears at the level's player spawn
        // transform and the RCC camera follows it.
        _selectedPlayerVehicle = Instantiate(_playerVehicles[vehicleIndex], _selectedLevel._playerSpawnPosition.position, _selectedLevel._playerSpawnPosition.rotation);

        _playerRccCamera.SetPlayerCar(_selectedPlayerVehicle);
    }

    public void InitiateAIVehicles()
    {
        foreach (AISpawnInfo ai in _selectedLevel._aiVehicles)
        {
            GameObject spawnedVehicle = Instantiate(ai.AiVehicleToSpawn, ai.spawnPosition.position, ai.spawnPosition.rotation);
            // A speed of zero or less keeps the prefab's own maxspeed; when a speed is given, the
            // prefab must carry RCC_CarControllerV3.
            if (ai.AiVehicleSpeed > 0)
            {
                spawnedVehicle.GetComponent<RCC_CarControllerV3>().maxspeed = ai.AiVehicleSpeed;
            }
        }

        // Caching after the spawns lets the list include the new cars; FindObjectsOfType returns
        // every active RCC_AICarController in the scene, not only these.
        CacheAIVehicles();
    }

    /// <summary>
    /// Runs when the time limit expires: a level not yet marked complete counts as failed.
    /// </summary>
    public void VerifyLevelCompleteState()
    {
        if (_selectedLevel._isCompleted)
            LevelCompleted();
        else
            LevelFailed();
    }

    public void LevelCompleted()
    {
        // Setting _isCompleted makes both Update branches false, so nothing more is scheduled.
        _selectedLevel._isCompleted = true;
        // The level is over, so the pending timeout must not run it again.
        CancelInvoke();
        // Only a win of the last unlocked level, or of one past it, unlocks one more, capped at
        // levels.Length. A missing key reads as 0, so the first win stores 1.
        int unlockedLevelsCount = PlayerPrefs.GetInt("UNLOCKED_LEVELS");
        // With 3 unlocked, winning index 2 gives 3 >= 3 and stores 4; winning index 1 gives 2 and
        // stores nothing.
        if (unlockedLevelsCount < levels.Length && RememberSelectedLevel() + 1 >= unlockedLevelsCount)
        {
            PlayerPrefs.SetInt("UNLOCKED_LEVELS", unlockedLevelsCount + 1);
            PlayerPrefs.Save();
        }

        // Silences every audio source on the player car, including those on child objects.
        foreach (AudioSource source in _selectedPlayerVehicle.GetComponentsInChildren<AudioSource>())
        {
            source.enabled = false;
        }

        GameplayUIManager.Instance.ShowLevelCompleteScreen();

        EnhanceAdsController.Instance.ShowInterstitial();

        Enhance.LogEvent("Level_Complated");
    }

    public void LevelFailed()
    {
        // The level fails once: Update schedules no other fail, and the timeout or a pending win
        // is dropped.
        enabled = false;
        CancelInvoke();

        foreach (AudioSource source in _selectedPlayerVehicle.GetComponentsInChildren<AudioSource>())
        {
            source.enabled = false;
        }

        GameplayUIManager.Instance.ShowLevelFailScreen();

        EnhanceAdsController.Instance.ShowInterstitial();

        Enhance.LogEvent("Level_Failed");
    }

    /// <summary>
    /// Runs once per pickup of the active checkpoint. After the last one the index equals the array
    /// length, nothing new is shown, and Update then decides win or fail from the two counters.
    /// </summary>
    public void OnCheckpointPickedListener()
    {
        _pickedCheckpoints++;
        GameplayUIManager.Instance.UpdateRemainingCheckpointsCount(_pickedCheckpoints);
        _currentActiveCheckpoint++;
        if (_currentActiveCheckpoint < _selectedLevel._checkpoints.Length)
        {
            ActivateCheckpoint(_selectedLevel._checkpoints[_currentActiveCheckpoint]);
        }
    }

    private void CacheAIVehicles()
    {
        _aiVehicles = FindObjectsOfType<RCC_AICarController>();
    }

    public void ActivateCheckpoint(Checkpoint cp, bool updateAiTargets = true)
    {
        cp.gameObject.SetActive(true);
        // A listener is added at each activation; Start and this class's pickup handler activate
        // each checkpoint once, so each pickup calls OnCheckpointPickedListener once.
        cp.OnCheckpointPicked.AddListener(() => { OnCheckpointPickedListener(); });

        if (updateAiTargets)
            UpdateAIVehiclesTarget(cp.transform);
    }

    /// <summary>
    /// CacheAIVehicles must have run first, as InitiateAIVehicles does in Start.
    /// </summary>
    public void UpdateAIVehiclesTarget(Transform _target)
    {
        foreach (RCC_AICarController car in _aiVehicles)
        {
            car.target = _target;
        }
    }
}
