/*
 * Runs the in-level HUD and end-of-level screens. It counts the level timer down each frame and
 * formats it as mm:ss, and it shows picked against total checkpoints. The pause, fail and complete
 * screens slow time to 0.001 and pause all audio. Home, replay and next-level navigation restore
 * time and audio before loading a scene. Moving on past the last level of the Desert or Offroad
 * scene unlocks the next environment through PlayerPrefs and returns to level selection.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameplayUIManager : MonoBehaviour
{
    public static GameplayUIManager Instance
    {
        get;
        set;
    }

    public Text _levelTimer;
    public Text _remainingCheckpoints;
    public GameObject _levelCompleteScreen;
    public GameObject _levelFailScreen;
    public GameObject _pauseScreen;
    public GameObject _loadingScreen;

    private float _totalTime;

    private bool _isTimerRunning;

    /// <summary>
    /// Kept so later picked-count updates show the same total.
    /// </summary>
    private int _totalCheckPoints;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Debug.LogError("Another instance of GameplayUIManager is already present in the game");
        }
    }

    public void UpdateTotalCheckpointsCount(int totalCheckPoints)
    {
        _totalCheckPoints = totalCheckPoints;
        _remainingCheckpoints.text = "0 / " + _totalCheckPoints;
    }

    /// <summary>
    /// The label reads picked / total, for example "2 / 5".
    /// </summary>
    public void UpdateRemainingCheckpointsCount(int pickedCheckpoints)
    {
        _remainingCheckpoints.text = pickedCheckpoints + " / " + _totalCheckPoints;
    }

    public void StartTimer(float totalTime)
    {
        _totalTime = totalTime;
        // From here the countdown runs every frame, and it stops going down at zero.
        _isTimerRunning = true;
    }

    private void Update()
    {
        if (_isTimerRunning)
        {
            // Uses scaled time, so while a pause or end screen holds timeScale at 0.001 the
            // countdown nearly stops.
            _totalTime = Mathf.Max(_totalTime - Time.deltaTime, 0f);
            UpdateLevelTimer(_totalTime);
        }
    }

    public void UpdateLevelTimer(float totalSeconds)
    {
        // Worked example: 119.6 seconds gives floor(1.99) = 1 minute and round(59.6) = 60 seconds.
        int minutes = Mathf.FloorToInt(totalSeconds / 60f);

        int seconds = Mathf.RoundToInt(totalSeconds % 60f);

        // The rounding can yield 60, which this carries into the minutes, so 119.6 seconds shows
        // 02:00 instead of 01:60.
        if (seconds == 60)
        {
            seconds = 0;
            minutes += 1;
        }
        
        _levelTimer.text = minutes.ToString("00") + ":" + seconds.ToString("00");
    }

    public void ShowPauseScreen()
    {
        // A time scale of 0.001 slows physics, Invoke delays and the timer to a near halt;
        // ResumeGame, GotoHome, Replay and GotoNextLevel set it back to 1.
        Time.timeScale = 0.001f;
        _pauseScreen.SetActive(true);
        AudioListener.pause = true;


        EnhanceAdsController.Instance.ShowInterstitial();

        Enhance.LogEvent("Pause_pressed");
    }

    public void ShowLevelFailScreen()
    {
        Time.timeScale = 0.001f;
        _levelFailScreen.SetActive(true);
        AudioListener.pause = true;
    }

    public void ShowLevelCompleteScreen()
    {
        Time.timeScale = 0.001f;
        _levelCompleteScreen.SetActive(true);
        AudioListener.pause = true;
    }

    public void ResumeGame()
    {
        Time.timeScale = 1f;
        _pauseScreen.SetActive(false);
        AudioListener.pause = false;

        Enhance.LogEvent("Resume_pressed");
    }

    public void GotoHome()
    {
        // Time and audio are restored before loading because Time.timeScale and
        // AudioListener.pause are static and carry into the next scene.
        Time.timeScale = 1f;
        _loadingScreen.SetActive(true);
        AudioListener.pause = false;

        SceneManager.LoadScene("Garage");

        EnhanceAdsController.Instance.ShowInterstitial();

        Enhance.LogEvent("Gone_Back_to_Vahicle_selection");
    }

    public void Replay()
    {
        Time.timeScale = 1f;
        _loadingScreen.SetActive(true);
        AudioListener.pause = false;

        // Reloading the active scene leaves SELECTED_LEVEL unchanged, so the same level starts
        // again.
        SceneManager.LoadScene(SceneManager.GetActiveScene().name);

        Enhance.LogEvent("Replay_Level_pressed");
    }

    public void GotoNextLevel()
    {
        Time.timeScale = 1f;
        _loadingScreen.SetActive(true);
        AudioListener.pause = false;

        // Reads the level count from GameplayManager.Instance, so that component must be in the
        // scene. With 5 levels, index 4 counts as the last; index 3 becomes 4 and the scene
        // reloads.
        if (PlayerPrefs.GetInt("SELECTED_LEVEL") >= GameplayManager.Instance.levels.Length - 1)
        {
            // Finishing the last level of Desert writes 0 to the OFFROAD lock pref, and of Offroad
            // to the CITY one; any other scene unlocks nothing.
            if (SceneManager.GetActiveScene().name.Equals("Desert"))
            {
                PlayerPrefs.SetInt("ENVIROMENT_LOCKED_PREF:OFFROAD", 0);
                PlayerPrefs.Save();
            }
            else if (SceneManager.GetActiveScene().name.Equals("Offroad"))
            {
                PlayerPrefs.SetInt("ENVIROMENT_LOCKED_PREF:CITY", 0);
                PlayerPrefs.Save();
            }
            SceneManager.LoadScene("LevelSelection");
        }
        else
        {
            PlayerPrefs.SetInt("SELECTED_LEVEL", PlayerPrefs.GetInt("SELECTED_LEVEL") + 1);
            PlayerPrefs.Save();
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }

        Enhance.LogEvent("Next_Level_pressed");
    }

    public void OpenURL(string url)
    {
        Application.OpenURL(url);
    }
}
