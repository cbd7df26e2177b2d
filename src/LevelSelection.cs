/*
 * Shows level buttons with a lock overlay and opens as many as the stored unlock count for
 * gameplaySceneName, seeding that count at 1 on first visit. Clicking a button stores its position
 * in the array as SELECTED_LEVEL and loads the gameplay scene, through a ScenePreloader on the
 * loading screen when one is present. EnviromentSelectionItem groups an environment's name, price,
 * lock state, button and level selection.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System;

public class LevelSelection : MonoBehaviour
{ 
    public GameObject[] levelSelButtons;

    public GameObject loadingScreen;

    /// <summary>
    /// Used both as the scene to load and as the unlock key suffix, so it must equal the gameplay
    /// scene's name for progress saved by GameplayManager to show here.
    /// </summary>
    public string gameplaySceneName = "Gameplay";

    private void Start()
    {
        RememberLevelsLockStates();
        BindListenersToLevelBtns();
    }

    private void RememberLevelsLockStates()
    {
        // Locks every button, then opens the first N; a stored 3 opens buttons 0, 1 and 2. The
        // stored count must not exceed the number of buttons.
        if (PlayerPrefs.HasKey("UNLOCKED_LEVELS:" + gameplaySceneName))
        {
            LockAllLevels();
            int unlockedLevelCount = PlayerPrefs.GetInt("UNLOCKED_LEVELS:" + gameplaySceneName);
            for(int i = 0; i < unlockedLevelCount; i++)
            {
                UnlockLevel(i);
            }
        }
        else
        {
            // A first visit stores 1 so level 0 is open.
            PlayerPrefs.SetInt("UNLOCKED_LEVELS:" + gameplaySceneName, 1);
            PlayerPrefs.Save();
            LockAllLevels();
            UnlockLevel(0);
        }
    }

    private void LockAllLevels()
    {
        foreach (GameObject levelBtn in levelSelButtons)
        {
            // The overlay is the first Image found by GetComponentInChildren, which checks the
            // button object itself before its children.
            levelBtn.GetComponentInChildren<Image>().gameObject.SetActive(true);
        }
    }

    private void UnlockLevel(int levelIndex)
    {
        levelSelButtons[levelIndex].GetComponentInChildren<Image>().gameObject.SetActive(false);
    }

    private void BindListenersToLevelBtns()
    {
        foreach (GameObject lvlBtn in levelSelButtons)
        {
            // Each lambda captures its own lvlBtn, so each button stores its own array position,
            // which gameplay uses to index its levels array.
            lvlBtn.GetComponent<Button>().onClick.AddListener(() =>
            {
                int lvlIndex = GetBtnIndex(lvlBtn);
                Debug.Log("Setting selected level pref to: " + lvlIndex);
                PlayerPrefs.SetInt("SELECTED_LEVEL", lvlIndex);
                PlayerPrefs.Save();
                GotoGameplay();
            });
        }
    }

    private int GetBtnIndex(GameObject btn)
    {
        int index = 0;
        foreach (GameObject levelBtn in levelSelButtons)
        {
            if (levelBtn.Equals(btn))
            {
                return index;
            }
            index++;
        }
        // -1 only if the button is not in levelSelButtons.
        return -1;
    }

    public void GotoGameplay()
    {
        loadingScreen.SetActive(true);
        if (loadingScreen.GetComponent<ScenePreloader>())
        {
            loadingScreen.GetComponent<ScenePreloader>().nextSceneName = gameplaySceneName;
        }
        else
        {
            SceneManager.LoadScene(gameplaySceneName);
        }
        EnhanceAdsController.Instance.ShowInterstitial();

        Enhance.LogEvent("Gone_to_Gameplay");
    }

    public void GoBackToGarage()
    {
        loadingScreen.SetActive(true);
        if (loadingScreen.GetComponent<ScenePreloader>())
        {
            loadingScreen.GetComponent<ScenePreloader>().nextSceneName = "Garage";
        }
        else
        {
            SceneManager.LoadScene("Garage");
        }

        Enhance.LogEvent("Gone_Back_to_Garage");
    }
}

[Serializable]
public struct EnviromentSelectionItem
{
    public string name;
    public int price;
    public bool isLocked;
    public GameObject uiBtnObj;
    public LevelSelection levels;
}
