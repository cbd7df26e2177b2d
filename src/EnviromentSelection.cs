using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Environment buttons of the level selection screen. Lock states are saved under
/// "ENVIROMENT_LOCKED_PREF:" plus the item name, where GameplayUIManager unlocks the next
/// environment. Locked items are bought with saved money.
/// </summary>
public class EnviromentSelection : MonoBehaviour
{
    public EnviromentSelectionItem[] enviroments;

    private void Start()
    {
        RememberLockedStates();
        BindListenersToEnviromentBtns();
    }

    private void RememberLockedStates()
    {
        for (int i = 0; i < enviroments.Length; i++)
        {
            // A value of 1 means locked; any other value means unlocked.
            if (PlayerPrefs.HasKey("ENVIROMENT_LOCKED_PREF:" + enviroments[i].name))
            {
                enviroments[i].isLocked = PlayerPrefs.GetInt("ENVIROMENT_LOCKED_PREF:" + enviroments[i].name) == 1;
            }
            else
            {
                PlayerPrefs.SetInt("ENVIROMENT_LOCKED_PREF:" + enviroments[i].name, enviroments[i].isLocked ? 1 : 0);
                PlayerPrefs.Save();
            }

            // The first Image found acts as the lock overlay, as in LevelSelection.
            enviroments[i].uiBtnObj.GetComponentInChildren<Image>().gameObject.SetActive(enviroments[i].isLocked);
        }
    }

    private void BindListenersToEnviromentBtns()
    {
        for (int i = 0; i < enviroments.Length; i++)
        {
            int index = i;
            enviroments[i].uiBtnObj.GetComponent<Button>().onClick.AddListener(() => SelectEnviroment(index));
        }
    }

    public void SelectEnviroment(int index)
    {
        if (!enviroments[index].isLocked)
        {
            // Shows this environment's level panel and hides the others.
            for (int i = 0; i < enviroments.Length; i++)
            {
                enviroments[i].levels.gameObject.SetActive(i == index);
            }
        }
        else if (PlayerPrefs.GetInt("MONEY") >= enviroments[index].price)
        {
            PlayerPrefs.SetInt("MONEY", PlayerPrefs.GetInt("MONEY") - enviroments[index].price);
            enviroments[index].isLocked = false;
            PlayerPrefs.SetInt("ENVIROMENT_LOCKED_PREF:" + enviroments[index].name, 0);
            PlayerPrefs.Save();
            enviroments[index].uiBtnObj.GetComponentInChildren<Image>().gameObject.SetActive(false);
        }
    }
}
