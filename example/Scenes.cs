// The scenes that the scripts load, built as their scene files are in Unity: plain objects with the
// project's components, Inspector fields and button listeners; no art.
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Each builder runs inside Engine's scene switch, after the old scene's objects are removed. Every
/// object it makes joins Engine.Objects in creation order, the order that FindObjectsOfType, the
/// host's lookups and its printout follow.
/// </summary>
public static class Scenes
{
    public static void Register()
    {
        Engine.Scenes["MainMenu"] = BuildMainMenu;
        Engine.Scenes["Garage"] = BuildGarage;
        Engine.Scenes["LevelSelection"] = BuildLevelSelection;
        // The three gameplay scenes share one builder, so they differ only in the active scene's
        // name, which is also the gameplaySceneName each level panel gets below.
        Engine.Scenes["Desert"] = Engine.Scenes["Offroad"] = Engine.Scenes["City"] = BuildGameplay;
    }

    private static void BuildMainMenu()
    {
        MainMenu menu = Make("MainMenu").AddComponent<MainMenu>();
        AddButton("Play", menu.transform, menu.Play);
        AddButton("Settings", menu.transform, menu.Settings);
        AddButton("MoreGames", menu.transform, () => menu.OpenURL("https://example.com/more-games"));
        // Made inactive, so it and its children stay out of the printout and out of
        // FindObjectsOfType.
        menu.settingsPanel = Make("SettingsPanel", menu.transform, false);
        menu.loadingImage = LoadingScreen(menu.transform);
    }

    private static void BuildGarage()
    {
        GarageManager garage = Make("GarageManager").AddComponent<GarageManager>();
        GameObject turntable = Make("Turntable");
        RotateAroundAxis turning = turntable.AddComponent<RotateAroundAxis>();
        turning._axis = Axis.Y;
        turning.speed = 30f;
        // The same order as the gameplay scenes' player cars.
        garage._vehicles = new[]
        {
            new Vehicle { Name = "HATCHBACK", Model = Make("HatchbackModel", turntable.transform), Price = 0, IsLocked = false },
            new Vehicle { Name = "PICKUP", Model = Make("PickupModel", turntable.transform), Price = 500, IsLocked = true },
            new Vehicle { Name = "BUGGY", Model = Make("BuggyModel", turntable.transform), Price = 1500, IsLocked = true }
        };

        Transform canvas = Make("Canvas").transform;
        garage._moneyTextUI = Make("Money", canvas).AddComponent<Text>();
        garage._vehicleName = Make("VehicleName", canvas).AddComponent<Text>();
        garage._vehiclePrice = Make("Price", canvas).AddComponent<Text>();
        garage._lock = Make("Lock", canvas).AddComponent<Image>();
        garage._buyBtn = AddButton("Buy", canvas, garage.BuyVehicle);
        garage._selectBtn = AddButton("Select", canvas, garage.SelectVehicle);
        // Select gets a second listener, so a click runs SelectVehicle and then
        // GotoLevelSelection, in the order they were added.
        garage._selectBtn.onClick.AddListener(garage.GotoLevelSelection);
        AddButton("Next", canvas, garage.Next);
        AddButton("Previous", canvas, garage.Previous);
        garage._loadingImage = LoadingScreen(canvas);
    }

    private static void BuildLevelSelection()
    {
        EnviromentSelection selection = Make("EnviromentSelection").AddComponent<EnviromentSelection>();
        // One loading screen serves all three level panels.
        GameObject loading = LoadingScreen(selection.transform);
        // Each name here also keys the item's saved lock state, so a new name starts from the
        // isLocked given here rather than from a saved one; prices are 0, 1000 and 2000.
        selection.enviroments = new[]
        {
            Enviroment("DESERT", 0, false, "Desert", selection.transform, loading),
            Enviroment("OFFROAD", 1000, true, "Offroad", selection.transform, loading),
            Enviroment("CITY", 2000, true, "City", selection.transform, loading)
        };
    }

    // A button showing its price, and its hidden panel of level buttons for one gameplay scene.
    private static EnviromentSelectionItem Enviroment(string name, int price, bool isLocked, string sceneName, Transform parent, GameObject loading)
    {
        GameObject button = LockedButton(name, parent);
        // The price shows as text on the button itself, for example "$1000" for OFFROAD.
        button.AddComponent<Text>().text = "$" + price;
        // The panel starts hidden; sceneName both names it, for example OffroadLevels, and becomes
        // its gameplaySceneName.
        LevelSelection levels = Make(sceneName + "Levels", parent, false).AddComponent<LevelSelection>();
        levels.gameplaySceneName = sceneName;
        levels.loadingScreen = loading;
        // Two level buttons, matching the two LevelInfo entries that each gameplay scene builds.
        levels.levelSelButtons = new[] { LockedButton("Level1", levels.transform), LockedButton("Level2", levels.transform) };
        AddButton("Back", levels.transform, levels.GoBackToGarage);
        return new EnviromentSelectionItem { name = name, price = price, isLocked = isLocked, uiBtnObj = button, levels = levels };
    }

    // Desert, Offroad and City.
    private static void BuildGameplay()
    {
        // Prefabs stay out of the scene, under a hidden holder, until they are instantiated.
        Transform prefabs = Make("Prefabs", null, false).transform;
        GameObject[] playerCars = { Car("Hatchback", prefabs), Car("Pickup", prefabs), Car("Buggy", prefabs) };
        GameObject rival = Car("Rival", prefabs);
        // The AI controller is what Checkpoint uses to tell a rival from the player's car.
        rival.AddComponent<RCC_AICarController>();

        GameplayUIManager ui = Make("Canvas").AddComponent<GameplayUIManager>();
        ui._levelTimer = Make("Timer", ui.transform).AddComponent<Text>();
        ui._remainingCheckpoints = Make("Checkpoints", ui.transform).AddComponent<Text>();
        AddButton("Pause", ui.transform, ui.ShowPauseScreen);
        // The pause, fail and complete screens start hidden, and each has its own Home button.
        // Since the host clicks by name among active objects only, the Home that gets clicked is
        // the one on the screen being shown.
        ui._pauseScreen = Make("PauseScreen", ui.transform, false);
        AddButton("Resume", ui._pauseScreen.transform, ui.ResumeGame);
        AddButton("Home", ui._pauseScreen.transform, ui.GotoHome);
        ui._levelFailScreen = Make("FailScreen", ui.transform, false);
        AddButton("Replay", ui._levelFailScreen.transform, ui.Replay);
        AddButton("Home", ui._levelFailScreen.transform, ui.GotoHome);
        ui._levelCompleteScreen = Make("CompleteScreen", ui.transform, false);
        AddButton("Next", ui._levelCompleteScreen.transform, ui.GotoNextLevel);
        AddButton("Replay", ui._levelCompleteScreen.transform, ui.Replay);
        AddButton("Home", ui._levelCompleteScreen.transform, ui.GotoHome);
        // Unlike the menus' loading screens, this one is a bare hidden object with no
        // ScenePreloader.
        ui._loadingScreen = Make("Loading", ui.transform, false);

        GameplayManager manager = Make("GameplayManager").AddComponent<GameplayManager>();
        manager._playerVehicles = playerCars;
        manager._playerRccCamera = Make("Camera").AddComponent<RCC_Camera>();
        // Level1 lasts 60 seconds against one rival and Level2 lasts 90 seconds against two, both
        // using the same rival prefab.
        manager.levels = new[] { Level("Level1", 60f, 1, manager.transform, rival), Level("Level2", 90f, 2, manager.transform, rival) };
    }

    private static GameObject Car(string name, Transform prefabs)
    {
        GameObject car = Make(name, prefabs);
        // The host's enter command finds a car only if it has a Collider.
        car.AddComponent<Collider>();
        car.AddComponent<AudioSource>();
        car.AddComponent<RCC_CarControllerV3>().maxspeed = 120f;
        return car;
    }

    private static LevelInfo Level(string name, float seconds, int rivals, Transform parent, GameObject rival)
    {
        LevelInfo level = Make(name, parent).AddComponent<LevelInfo>();
        level._levelTimeInSeconds = seconds;
        level._playerSpawnPosition = Point("PlayerSpawn", level.transform, new Vector3(0f, 0f, 5f));
        // Rivals stand 4 units apart along x: with two, RivalSpawn1 is at (4, 0, 5) and
        // RivalSpawn2 at (8, 0, 5), beside the player at (0, 0, 5). A count of zero gives an empty
        // array.
        level._aiVehicles = Enumerable.Range(1, rivals).Select(i => new AISpawnInfo
        {
            AiVehicleToSpawn = rival,
            spawnPosition = Point("RivalSpawn" + i, level.transform, new Vector3(4f * i, 0f, 5f)),
            AiVehicleSpeed = 100f
        }).ToArray();
        // Three checkpoints, 100 units apart straight ahead of the spawn, at z 100, 200 and 300.
        level._checkpoints = Enumerable.Range(1, 3)
            .Select(i => Point("Checkpoint" + i, level.transform, new Vector3(0f, 0f, 100f * i)).gameObject.AddComponent<Checkpoint>())
            .ToArray();
        return level;
    }

    private static Transform Point(string name, Transform parent, Vector3 position)
    {
        Transform point = Make(name, parent).transform;
        // Positions in these stubs are world values, so this is where the point is, whatever its
        // parent.
        point.position = position;
        return point;
    }

    /// <summary>
    /// The constructor already adds the object to Engine.Objects. An object made inactive keeps its
    /// whole subtree out of FindObjectsOfType and the printout, and its scripts' Awake and Start
    /// wait until it is active.
    /// </summary>
    private static GameObject Make(string name, Transform parent = null, bool active = true)
    {
        GameObject obj = new GameObject(name);
        obj.transform.SetParent(parent);
        obj.SetActive(active);
        return obj;
    }

    private static Button AddButton(string name, Transform parent, UnityAction onClick)
    {
        Button button = Make(name, parent).AddComponent<Button>();
        // Callers can add more listeners to the returned button, as the garage does for Select.
        button.onClick.AddListener(onClick);
        return button;
    }

    // A button whose listeners the scripts add, with its lock overlay as its child.
    private static GameObject LockedButton(string name, Transform parent)
    {
        GameObject button = Make(name, parent);
        button.AddComponent<Button>();
        // The button itself gets no Image, so GetComponentInChildren<Image> on the button finds
        // this lock child.
        Make("Lock", button.transform).AddComponent<Image>();
        return button;
    }

    // Hidden until a script shows it; its ScenePreloader loads the next scene.
    private static GameObject LoadingScreen(Transform parent)
    {
        // Since the object starts inactive, the ScenePreloader's Awake and Start do not run until
        // a script activates it.
        GameObject loading = Make("Loading", parent, false);
        ScenePreloader preloader = loading.AddComponent<ScenePreloader>();
        preloader.progressBar = Make("ProgressBar", loading.transform).AddComponent<Slider>();
        preloader.percentage = Make("Percentage", loading.transform).AddComponent<Text>();
        return loading;
    }
}
