/*
 * Drives a level in the gameplay scene. It reads the chosen level and vehicle from PlayerPrefs,
 * keeps only that level, spawns the player car and the AI cars at their spawn points, and reveals
 * checkpoints one after another while pointing all AI cars at the current one. Pickups raise a
 * counter. Update compares the counters with the checkpoint total to schedule a win or a loss two
 * seconds later, and a positive time limit calls VerifyLevelCompleteState when it expires. Level
 * setup comes first since spawning reads _selectedLevel. Unlock progress is saved per scene name,
 * and GameplayUIManager.GotoNextLevel reads this component's levels array.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

public class GameplayManager : MonoBehaviour
{
    public static GameplayManager Instance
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

    private int _selectedEnvIndex;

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

        // Index 0 is read directly, so the level needs at least one checkpoint.
        ActivateCheckpoint(_selectedLevel._checkpoints[_currentActiveCheckpoint]);
    }

    private void Update()
    {
        // The win test comes first and takes a tie. IsInvoking prevents a new 2-second Invoke each
        // frame while one is pending.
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
    /// levelIndex must index levels; every other level object is destroyed, not just hidden.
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

        if (_selectedLevel._checkpoints.Length > 0)
        {
            foreach(Checkpoint cp in _selectedLevel._checkpoints)
            {
                cp.gameObject.SetActive(false);
            }
        }
        
        // No timeout is set for a limit of zero or less.
        if (_selectedLevel._levelTimeInSeconds > 0)
        {
            Invoke("VerifyLevelCompleteState", _selectedLevel._levelTimeInSeconds);
        }

        GameplayUIManager.Instance.StartTimer(_selectedLevel._levelTimeInSeconds);
        GameplayUIManager.Instance.UpdateTotalCheckpointsCount(_selectedLevel._checkpoints.Length);
        GameplayUIManager.Instance.UpdateRemainingCheckpointsCount(_pickedCheckpoints);
    }

    public void InitiatePlayerVehicle(int vehicleIndex)
    {
        _selectedPlayerVehicle = Instantiate(_playerVehicles[vehicleIndex], _selectedLevel._playerSpawnPosition.position, _selectedLevel._playerSpawnPosition.rotation);

        _playerRccCamera.SetPlayerCar(_selectedPlayerVehicle);
    }

    public void InitiateAIVehicles()
    {
        foreach (AISpawnInfo ai in _selectedLevel._aiVehicles)
        {
            // Spawned cars keep the speed their prefab has; no maxspeed is applied here.
            Instantiate(ai.AiVehicleToSpawn, ai.spawnPosition.position, ai.spawnPosition.rotation);
        }

        // The cache holds every active RCC_AICarController in the scene, so it is taken after the
        // spawns.
        CacheAIVehicles();
    }

    public void VerifyLevelCompleteState()
    {
        // Reached only through the timeout; an unfinished level fails.
        if (_selectedLevel._isCompleted)
            LevelCompleted();
        else
            LevelFailed();
    }

    public void LevelCompleted()
    {
        _selectedLevel._isCompleted = true;
        // The level is over, so the pending timeout must not run it again.
        CancelInvoke();
        // Only a win of the last unlocked level, or of one past it, unlocks one more, capped at
        // levels.Length. A replayed earlier level changes nothing. A missing key reads as 0.
        int unlockedLevelsCount = PlayerPrefs.GetInt("UNLOCKED_LEVELS:" + SceneManager.GetActiveScene().name);
        // The key carries the scene name, so a scene named Desert uses UNLOCKED_LEVELS:Desert and
        // each scene keeps its own count. With 2 unlocked, winning index 1 gives 2 >= 2 and stores
        // 3.
        if (unlockedLevelsCount < levels.Length && RememberSelectedLevel() + 1 >= unlockedLevelsCount)
        {
            PlayerPrefs.SetInt("UNLOCKED_LEVELS:" + SceneManager.GetActiveScene().name, unlockedLevelsCount + 1);
            PlayerPrefs.Save();
        }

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
    /// Called once per pickup; once the index passes the last checkpoint no more are shown and
    /// Update settles the result.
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
        // Each activation adds one listener to that checkpoint, and the flow from Start activates
        // each checkpoint once.
        cp.OnCheckpointPicked.AddListener(() => { OnCheckpointPickedListener(); });

        if (updateAiTargets)
            UpdateAIVehiclesTarget(cp.transform);
    }

    public void UpdateAIVehiclesTarget(Transform _target)
    {
        // Every cached AI car gets the same target transform.
        foreach (RCC_AICarController car in _aiVehicles)
        {
            car.target = _target;
        }
    }
}
