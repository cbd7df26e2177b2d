/*
 * Runs the vehicle showroom. Start loads money and each vehicle's lock state from PlayerPrefs and
 * shows the stored or first vehicle. Next and Previous then cycle through the models with
 * wraparound, showing one at a time. Buying deducts the price and saves the unlock. Selecting
 * stores the index that the gameplay scene uses to spawn the player car. Every change is written
 * to PlayerPrefs and saved at once.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GarageManager : MonoBehaviour
{
    public static GarageManager Instance
    {
        get;
        set;
    }

    public Vehicle[] _vehicles;

    [Header("UI References")]
    public Text _moneyTextUI;
    public Text _vehicleName;
    public Text _vehiclePrice;
    public Image _lock;
    public Button _selectBtn;
    public Button _buyBtn;
    public GameObject _loadingImage;

    /// <summary>
    /// Mirrors the MONEY pref; UpdateMoney keeps the two in step.
    /// </summary>
    private int _money;

    /// <summary>
    /// Index into _vehicles of the vehicle on show; starts at 0.
    /// </summary>
    private int _currentVehicleIndex;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            Debug.LogError("Found another instance of GarageManager");
        }
    }

    private void Start()
    {
        _money = RememberMoneyCount();
        RefreshMoneyUI();

        // Lock states must load before UpdateUI reads IsLocked.
        RememberLockedStates();

        int selectedVehicle = RememberSelectedVehicle();
        // -1 marks no stored choice, leaving index 0; a stored index must be within _vehicles.
        if (selectedVehicle != -1)
        {
            _currentVehicleIndex = selectedVehicle;
            SwitchVehicle(selectedVehicle);
        }
        else
            SwitchVehicle(_currentVehicleIndex);

        UpdateUI();
    }

    private int RememberMoneyCount()
    {
        if (PlayerPrefs.HasKey("MONEY"))
        {
            return PlayerPrefs.GetInt("MONEY");
        }
        else
        {
            return 0;
        }
    }

    private void RememberLockedStates()
    {
        for (int i = 0; i < _vehicles.Length; i++)
        {
            // The key is built from the vehicle name, so two vehicles with the same Name share one
            // lock state.
            if (PlayerPrefs.HasKey("VEHICLE_LOCKED_PREF:" + _vehicles[i].Name))
            {
                int state = PlayerPrefs.GetInt("VEHICLE_LOCKED_PREF:" + _vehicles[i].Name);
                // Only 1 means locked; any other stored value unlocks.
                if (state == 1)
                {
                    _vehicles[i].IsLocked = true;
                }
                else
                {
                    _vehicles[i].IsLocked = false;
                }
            }
            else
            {
                // On first run the inspector's IsLocked value is stored so later runs read it
                // back.
                PlayerPrefs.SetInt("VEHICLE_LOCKED_PREF:" + _vehicles[i].Name, _vehicles[i].IsLocked ? 1 : 0);
                PlayerPrefs.Save();
            }
        }
    }

    private int RememberSelectedVehicle()
    {
        if (PlayerPrefs.HasKey("SELECTED_VEHICLE"))
        {
            return PlayerPrefs.GetInt("SELECTED_VEHICLE");
        }
        else
        {
            return -1;
        }
    }

    private void RefreshMoneyUI()
    {
        _moneyTextUI.text = _money.ToString();
    }

    private void UpdateMoney(int newMoney)
    {
        _money = newMoney;
        PlayerPrefs.SetInt("MONEY", _money);
        PlayerPrefs.Save();
        RefreshMoneyUI();
    }

    /// <summary>
    /// Locked vehicles show the buy button, lock icon and price; unlocked ones show only the select
    /// button, so the UI offers selection just for unlocked vehicles.
    /// </summary>
    private void UpdateUI()
    {
        _vehicleName.text = _vehicles[_currentVehicleIndex].Name;
        _vehiclePrice.text = "$" + _vehicles[_currentVehicleIndex].Price;

        if (_vehicles[_currentVehicleIndex].IsLocked)
        {
            _buyBtn.gameObject.SetActive(true);
            _lock.gameObject.SetActive(true);
            _selectBtn.gameObject.SetActive(false);
            _vehiclePrice.gameObject.SetActive(true);

        }
        else
        {
            _buyBtn.gameObject.SetActive(false);
            _lock.gameObject.SetActive(false);
            _vehiclePrice.gameObject.SetActive(false);
            _selectBtn.gameObject.SetActive(true);
        }
    }

    public void Next()
    {
        // Wraps around: with 4 vehicles, index 3 goes to 4, fails the range check and becomes 0.
        _currentVehicleIndex++;
        if (_currentVehicleIndex >= 0 && _currentVehicleIndex < _vehicles.Length)
        {
            SwitchVehicle(_currentVehicleIndex);
        }
        else
        {
            _currentVehicleIndex = 0;
            SwitchVehicle(_currentVehicleIndex);
        }

        UpdateUI();
    }

    public void Previous()
    {
        // Wraps the other way: index 0 goes to -1 and becomes the last index.
        _currentVehicleIndex--;
        if (_currentVehicleIndex >= 0 && _currentVehicleIndex < _vehicles.Length)
        {
            SwitchVehicle(_currentVehicleIndex);
        }
        else
        {
            _currentVehicleIndex = _vehicles.Length - 1;
            SwitchVehicle(_currentVehicleIndex);
        }

        UpdateUI();
    }

    public void SwitchVehicle(int index)
    {
        // Hiding every model first leaves only the chosen one visible.
        DisableAllVehicleModels();
        _vehicles[index].Model.SetActive(true);
    }

    private void DisableAllVehicleModels()
    {
        foreach (Vehicle vehicle in _vehicles)
        {
            vehicle.Model.SetActive(false);
        }
    }

    public void SelectVehicle()
    {
        // GameplayController and GameplayManager read this key at Start, and the same index picks
        // from their _playerVehicles array.
        PlayerPrefs.SetInt("SELECTED_VEHICLE", _currentVehicleIndex);
        PlayerPrefs.Save();
    }

    public void BuyVehicle()
    {
        // Nothing happens when money is short. With 500 money and a price of 300, money becomes
        // 200 and is saved, and the lock pref is set to 0.
        if (_money >= _vehicles[_currentVehicleIndex].Price)
        {
            UpdateMoney(_money - _vehicles[_currentVehicleIndex].Price);
            _vehicles[_currentVehicleIndex].IsLocked = false;
            PlayerPrefs.SetInt("VEHICLE_LOCKED_PREF:" + _vehicles[_currentVehicleIndex].Name, 0);
            PlayerPrefs.Save();
            UpdateUI();
        }
    }

    public void GotoLevelSelection()
    {
        _loadingImage.SetActive(true);
        // Setting the name just after activation still reaches the preloader in time, since its
        // Start waits one second before reading nextSceneName.
        if (_loadingImage.GetComponent<ScenePreloader>())
        {
            _loadingImage.GetComponent<ScenePreloader>().nextSceneName = "LevelSelection";
        }
        else
            SceneManager.LoadScene("LevelSelection");

        Enhance.LogEvent("Gone_to_Level_Selection");
    }
}
