/*
 * Main menu actions: shows a banner ad on start, shows an interstitial before opening a link,
 * opens the settings panel, and goes to the Garage scene through the loading image's
 * ScenePreloader when it has one.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
    public GameObject loadingImage;
    public GameObject settingsPanel;

    private void Start()
    {
        EnhanceAdsController.Instance.ShowBanner();
    }

    public void OpenURL(string url)
    {
        EnhanceAdsController.Instance.ShowInterstitial();
        Application.OpenURL(url);
    }

    public void Play()
    {
        Enhance.LogEvent("Play_Btn_Pressed");
        loadingImage.SetActive(true);
        if (loadingImage.GetComponent<ScenePreloader>())
        {
            loadingImage.GetComponent<ScenePreloader>().nextSceneName = "Garage";
        }
        else
        SceneManager.LoadScene("Garage");
    }

    public void Settings()
    {
        settingsPanel.SetActive(true);
    }
}
