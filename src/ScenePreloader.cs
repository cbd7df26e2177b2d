/*
 * Waits one second after becoming active, then loads nextSceneName asynchronously, showing
 * progress on a slider and as a whole percentage each frame until loading finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class ScenePreloader : MonoBehaviour
{
    public Slider progressBar;

    public Text percentage;

    public string nextSceneName;

    IEnumerator Start()
    {
        yield return new WaitForSeconds(1f);

        AsyncOperation ao = SceneManager.LoadSceneAsync(nextSceneName);
        while (!ao.isDone)
        {
            progressBar.value = ao.progress;
            percentage.text = (int)(ao.progress * 100)+"%";
            Debug.Log(ao.progress);
            yield return null;
        }
    }
}
