// The scenes and prefabs as the engine would load them: objects named so that the host's commands
// reach them, and fields set as the Inspector would.
using System;
using Photon.Chat;
using Photon.Pun;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Networking;
using UnityEngine.UI;

/// <summary>
/// Each scene builder runs inside Engine's scene load. Its objects get Awake and OnEnable only
/// after the builder returns, so every field set below is in place before any of them wakes. The
/// host finds objects by the names given here.
/// </summary>
public static class Scenes
{
    /// <summary>The spawn point saved for a new player (GameControl's default saved location).</summary>
    public static readonly Vector3 Spawn = new Vector3(194.3503f, 2.1f, 28.87674f);

    /// <summary>
    /// The parent is set before the active flag. An object made with active false is left out of
    /// the Awake and OnEnable pass at load, and so are its children.
    /// </summary>
    static GameObject Make(string name, GameObject parent = null, bool active = true)
    {
        var g = new GameObject(name);
        g.transform.parent = parent?.transform;
        g.SetActive(active);
        return g;
    }

    static Text Label(string name, GameObject parent, string text = "")
    {
        var label = Make(name, parent).AddComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// Makes a new child object for each field, so every field can be found by its own name.
    /// </summary>
    static InputField Field(string name, GameObject parent = null) => Make(name, parent).AddComponent<InputField>();

    /// <summary>
    /// A listener is added only when one is given. Callers that need a listener bound to a
    /// component made later, like Quit in Title, add it themselves.
    /// </summary>
    static Button Click(string name, GameObject parent = null, Action onClick = null)
    {
        var button = Make(name, parent).AddComponent<Button>();
        if (onClick != null) button.onClick.AddListener(onClick);
        return button;
    }

    /// <summary>
    /// Scenes are stored as builders and run on each load. The two assets are built at once, here,
    /// and kept as the originals that later instances are cloned from.
    /// </summary>
    public static void Register()
    {
        Engine.RegisterScene("Login", Login);
        Engine.RegisterScene("Title", Title);
        Engine.RegisterScene("Adventure", Adventure);
        Engine.RegisterScene("WorldBuilder", WorldBuilder);
        Engine.RegisterAsset("PhotonPrefabs/Player", Player);
        Engine.RegisterAsset("Terrain/1,-1;", Terrain);
    }

    static void Login()
    {
        // GameControl and its HealthCapsuleManager live on one object and point at each other.
        var game = Make("GameControl");
        var control = game.AddComponent<GameControl>();
        control.healthCapsuleManager = game.AddComponent<HealthCapsuleManager>();
        control.healthCapsuleManager.gameControl = control;
        Make("EventSystem").AddComponent<EventSystem>();
        Label("Heading", null, "Log in, or register a new account");
        var auth = Make("Auth").AddComponent<AuthenticationControl>();
        auth.email = Field("Email");
        auth.password = Field("Password");
        auth.logInButton = Click("LogIn");
        auth.forgotPasswordButton = Click("ForgotPassword");
        auth.registerButton = Click("Register");
        auth.quitGameButton = Click("QuitGame");
        // Both panels start inactive, so ConfirmPassword, QuitRegister, Username and Continue are
        // not active and the host cannot reach them until the game activates a panel.
        auth.RegisterPanel = Make("RegisterPanel", null, false);
        auth.confirmPassword = Field("ConfirmPassword", auth.RegisterPanel);
        auth.quitRegisterButton = Click("QuitRegister", auth.RegisterPanel);
        auth.LogInPanel = Make("LogInPanel", null, false);
        var view = auth.LogInPanel.AddComponent<LoggedInWindowView>();
        view.gameControl = control;
        // Matches a registered scene name, so a load of this name builds Title.
        view.titleScreenName = "Title";
        view.Username = Field("Username", auth.LogInPanel);
        view.continueButton = Click("Continue", auth.LogInPanel);
    }

    static void Title()
    {
        var menu = Make("MainMenu");
        var main = menu.AddComponent<MainMenu>();
        main.adventurerScene = "Adventure";
        main.worldBuilderScene = "WorldBuilder";
        Click("Adventure", menu, main.adventure);
        Click("WorldBuilder", menu, main.worldBuild);
        var quit = Click("Quit", menu);
        // The Quit listener is a method of a QuitButtonScript made on the Quit button itself.
        quit.onClick.AddListener(quit.gameObject.AddComponent<QuitButtonScript>().quit);
        var map = Make("MapGraphic");
        var graphic = map.AddComponent<MapGraphicScript>();
        (graphic.cylinderSmall = Make("CylinderSmall", map)).AddComponent<Renderer>();
        (graphic.cylinderMedium = Make("CylinderMedium", map)).AddComponent<Renderer>();
        (graphic.cylinderLarge = Make("CylinderLarge", map)).AddComponent<Renderer>();
        Make("MultiplayerSettings").AddComponent<MultiplayerSettings>();
    }

    /// <summary>
    /// Adventure adds a second EventSystem object and a World object; Login's objects are gone by
    /// now, since every root without keep is destroyed before a new scene is built.
    /// </summary>
    static void Adventure()
    {
        Make("EventSystem").AddComponent<EventSystem>();
        Make("World").AddComponent<WorldManagerScript>();
        var network = Make("Network");
        network.AddComponent<OnlineLauncher>();
        network.AddComponent<NetworkRoomController>();
        network.AddComponent<PhotonView>();
        var unet = Make("NetworkManager");
        unet.AddComponent<NetworkManager>();
        unet.AddComponent<NetworkManagerScript>();

        // The chat controller and the panel's text script are linked both ways below, before
        // either wakes.
        var chat = Make("Chat").AddComponent<ChatControllerScript>();
        var panel = Make("ChatPanel");
        panel.AddComponent<IgnoreUiRaycastWhenInactive>();
        var chatText = panel.AddComponent<ChatTextScript>();
        chatText.chatText = Label("ChatText", panel);
        chatText.input = Field("ChatInput", panel);
        chatText.chatControllerScript = chat;
        chat.chatTextScript = chatText;
        var channel = Make("ChannelPublic", panel);
        channel.AddComponent<Text>();
        // SetChannel runs during the build, before this selector's Awake or OnEnable.
        channel.AddComponent<ChannelSelector>().SetChannel("Public");
        var gui = Label("ChatGui", panel);
        // ChatGui reports the current channel through the Text on its own object.
        gui.gameObject.AddComponent<ChatGui>().CurrentChannelText = gui;

        var hud = Make("HUD");
        var ui = hud.AddComponent<UserUI>();
        ui.usernameText = Label("Username", hud);
        ui.HPValueText = Label("HP", hud);
        ui.maxHPValueText = Label("MaxHP", hud);
        ui.onlineOfflineTest = Label("OnlineStatus", hud);
        hud.AddComponent<ScoreHelper>();

        var pauseObject = Make("Pause");
        var pause = pauseObject.AddComponent<PlayerPauseScript>();
        pause.mainMenuScene = "Title";
        pause.usernameText = ui.usernameText.gameObject;
        pause.chatPanel = panel;
        // PauseMenu and MultiplayerMenu are both created active, so their buttons are reachable by
        // name from the start.
        pause.pauseUI = Make("PauseMenu", pauseObject);
        Click("Multiplayer", pause.pauseUI, pause.multiplayer);
        Click("MainMenu", pause.pauseUI, pause.mainMenu);
        Click("Quit", pause.pauseUI, pause.quit);
        pause.MultiplayerUI = Make("MultiplayerMenu", pauseObject);
        Click("ConnectOnline", pause.MultiplayerUI, pause.connectOnline);
        Click("Disconnect", pause.MultiplayerUI, pause.disconnect);
        Click("Back", pause.MultiplayerUI, pause.multiplayerMenuBack);

        // The three capsules of the area "Meadow" (title data WorldCapsuleData), ahead of the spawn point.
        for (int i = 1; i <= 3; i++)
        {
            // For i = 1 to 3, each capsule sits 7 + i ahead of Spawn on z, at z = 36.87674,
            // 37.87674 and 38.87674 with x and y as at Spawn. Each has the HealthCapsule tag and a
            // trigger collider.
            var capsule = Make("Capsule" + i);
            capsule.tag = "HealthCapsule";
            capsule.transform.position = Spawn + new Vector3(0, 0, 7 + i);
            capsule.AddComponent<BoxCollider>().isTrigger = true;
            var health = capsule.AddComponent<HealthCapsule>();
            health.capsuleAreaName = "Meadow";
            // The area name and the number 1 to 3 together tell the three capsules apart.
            health.capsuleNumber = i;
        }
    }

    static void WorldBuilder()
    {
        Make("EventSystem").AddComponent<EventSystem>();
        Make("World").AddComponent<WorldManagerScript>();
        // The builder camera starts at height 20 above the origin and carries a Rigidbody beside
        // its controller.
        var camera = Make("BuilderCamera");
        camera.transform.position = new Vector3(0, 20, 0);
        camera.AddComponent<Camera>();
        camera.AddComponent<Rigidbody>();
        camera.AddComponent<WorldBuilderCameraController>();
        var tools = Make("Tools");
        var builder = tools.AddComponent<WorldBuilderToolsScript>();
        tools.AddComponent<BuildController>();
        // SaveMap and LoadMap call the tools script on the same Tools object that holds the
        // BuildController.
        Click("SaveMap", tools, builder.saveMap);
        Click("LoadMap", tools, builder.loadMap);
        var pauseObject = Make("Pause");
        var pause = pauseObject.AddComponent<WBPauseScript>();
        pause.mainMenuScene = "Title";
        pause.pauseUI = Make("PauseMenu", pauseObject);
        Click("MainMenu", pause.pauseUI, pause.mainMenu);
        Click("Quit", pause.pauseUI, pause.quit);
    }

    /// <summary>
    /// This prefab is built once, at registration, and is never in a scene. Clones come from
    /// Engine.Clone, which redirects the references set here (body, camera, marker, canvas) to the
    /// clone's own parts.
    /// </summary>
    static GameObject Player()
    {
        var player = Make("Player");
        player.AddComponent<PhotonView>();
        var entity = player.AddComponent<PlayerEntityScript>();
        var body = entity.body = Make("Body", player);
        body.AddComponent<CharacterController>();
        body.AddComponent<Renderer>();
        var mover = body.AddComponent<AdventurerController>();
        mover.player = player;
        mover.forwardMovementMarker = Make("MovementMarker", body);
        // Positions here are world positions of a prefab whose root is at the origin. A clone
        // keeps each offset from the root, so a player at Spawn gets its marker at y 1.3.
        mover.forwardMovementMarker.transform.position = new Vector3(0, -0.8f, 0);
        // One camera object is shared by the player entity and the movement controller.
        var camera = entity.camera = mover.camera = Make("Camera", player);
        // At Spawn this camera lands at (194.6503, 5.17, 20.66674), behind and above the body.
        camera.transform.position = new Vector3(0.3f, 3.07f, -8.21f);
        camera.AddComponent<Camera>();
        var follow = camera.AddComponent<AdventurerCameraController>();
        follow.body = body;
        follow.player = player;
        follow.arrowTurnSpeed = 2;
        var canvas = Make("PlayerCanvas", body).AddComponent<PlayerCanvas>();
        canvas.Player = entity;
        canvas.usernameText = Label("PlayerName", canvas.gameObject);
        return player;
    }

    /// <summary>A blank placeholder for the spawn sector: a terrain and a flat ground under the spawn point and (0, 30, 0).</summary>
    static GameObject Terrain()
    {
        // The sector object is named after its own asset key.
        var sector = Make("1,-1;");
        sector.AddComponent<Terrain>();
        var ground = sector.AddComponent<BoxCollider>();
        // The box spans x -100 to 300, y 0.1 to 1.1 and z -85 to 115. So both Spawn, at y 2.1, and
        // (0, 30, 0) lie above its top face.
        ground.center = new Vector3(100, 0.6f, 15);
        ground.size = new Vector3(400, 1, 200);
        return sector;
    }
}
