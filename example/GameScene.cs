// The scene Unity would load, built in code: every object of the game with its inspector values,
// each button's onClick bound as in the scene, and the player's input (taps, joystick drags, the
// name field) with the frames that run it. Program reads the typed commands; tests drive it too.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GameScene
{
    /// <summary>
    /// Every button that Click can reach, keyed by the name given to Tap, or added directly for
    /// AdBanner and MiniIcon. An assignment with a name already present replaces the earlier
    /// button, so that older button stays in the scene but can no longer be tapped through Click.
    /// </summary>
    public readonly Dictionary<string, Button> buttons = new Dictionary<string, Button>();
    /// <summary>
    /// Every panel made by Panel, plus the mission button. Show lists the active ones after
    /// "open:".
    /// </summary>
    readonly List<GameObject> panels = new List<GameObject>();
    public readonly GameManager game;
    public readonly Player player;
    public readonly UIManager ui;
    public readonly List<SkinGridItem> skinItems = new List<SkinGridItem>();
    public readonly AdvertisementManager ads;
    readonly MoveJoystick joystick;
    readonly Text nameField;

    public GameScene(string adServer)
    {
        Camera camera = Make<Camera>("Main Camera");
        camera.orthographicSize = 5f;
        camera.aspect = 16f / 9f;

        GameObject hexagon = GameObject.Prefab("Hexagon");
        hexagon.AddComponent<SpriteRenderer>().sprite = Blank();
        // HexMap is given the hexagon prefab's transform as the object it spawns for cells.
        Make<HexMap>("HexMap").spawnThis = hexagon.transform;

        GameObject aiPrefab = GameObject.Prefab("AIPlayer");
        aiPrefab.AddComponent<SpriteRenderer>();
        aiPrefab.AddComponent<TrailRenderer>();
        aiPrefab.AddComponent<AIPlayer>();
        GameObject me = new GameObject("Player");
        me.AddComponent<SpriteRenderer>();
        me.AddComponent<TrailRenderer>();
        player = me.AddComponent<Player>();
        game = Make<GameManager>("GameManager");
        // GameManager.Start instantiates the AI prefab this many times, giving the copies
        // PLAYER_IDs 0 to 8.
        game.AI_COUNT = 9;
        game.aiPlayerPrefab = aiPrefab;
        game.myPlayer = player;

        ui = Make<UIManager>("UIManager");
        ui.bestScore = Make<Text>("BestScore");
        ui.coinCountTxt = Make<Text>("CoinCount");
        ui.turboBtn = Tap("Turbo", ui.Turbo);
        // Opened at start because a round begins only through Play. GameManager.Play hides this
        // panel again, and UIManager.SetEndPanel reopens it.
        GameObject endPanel = ui.endPanel = Panel("EndPanel", true);
        Tap("Play", game.Play, endPanel);
        nameScript names = Make<nameScript>("Names");
        // The same Text is read by nameScript.setPlayerName and written by Type, so typed text
        // becomes the stored name when the player name is set.
        names.nameField = nameField = Make<Text>("NameField", endPanel);
        names.names = new List<string> { "Ada", "Bora", "Cem", "Deniz", "Ece", "Firat", "Gul", "Hakan", "Ilke", "Jale" };
        LeaderboardManager leaderboard = Make<LeaderboardManager>("Leaderboard");
        leaderboard.leaderList = Make<Text>("LeaderList");
        leaderboard.gameScore = Make<Text>("GameScore");

        GameObject newMission = ui.missionNewPopUp = Panel("MissionPopUp", false);
        // Recorded in panels so that Show reports whether UIManager has the mission button
        // showing.
        ui.missionBtn = Tap("Mission", () => newMission.SetActive(true)).gameObject;
        panels.Add(ui.missionBtn);
        ui.missionBtnTimerTxt = Make<Text>("MissionButtonText", ui.missionBtn);
        ui.missionNewTxt = Make<Text>("MissionText", newMission);
        ui.missionNewTimerTxt = Make<Text>("MissionPopUpTimer", newMission);
        Tap("CloseMission", () => newMission.SetActive(false), newMission);
        GameObject complete = ui.missionCompletePopUp = Panel("MissionCompletePopUp", false);
        ui.missionCompleteTxt = Make<Text>("MissionCompleteText", complete);
        Tap("CloseMissionComplete", () => complete.SetActive(false), complete);
        Make<MissionManager>("MissionManager").missionList = new List<Mission> {
            new Mission { type = MissionType.KillPlayer, targetValue = 1, missionString = "Cut 1 player's trail" },
            new Mission { type = MissionType.BaseScore, targetValue = 100, missionString = "Own 100 cells" },
            new Mission { type = MissionType.StayOnAir, targetValue = 20000, missionString = "Stay 20 seconds out of your base" },
            new Mission { type = MissionType.StayAlive, targetValue = 120000, missionString = "Stay alive for 2 minutes" },
        };

        GameObject coinBuy = ui.coinBuyPanel = Panel("CoinBuyPanel", false);
        Tap("BuyCoins", () => coinBuy.SetActive(true));
        Tap("CloseCoinBuy", () => coinBuy.SetActive(false), coinBuy);
        InappController inapp = Make<InappController>("InappController");
        Text[] prices = new Text[6];
        for (int i = 0; i < 6; i++)
        {
            // Each lambda captures its own pack. If it captured i instead, every button would see
            // the value i has after the loop, 6.
            int pack = i + 1;
            Tap("Pack" + pack, () => inapp.BuyConsumable(pack), coinBuy);
            prices[i] = Make<Text>("Pack" + pack + "Price", coinBuy);
        }
        // The order is fixed by the loop: prices[0] is the text under Pack1, and prices[5] the one
        // under Pack6.
        inapp.pack1Price = prices[0]; inapp.pack2Price = prices[1]; inapp.pack3Price = prices[2];
        inapp.pack4Price = prices[3]; inapp.pack5Price = prices[4]; inapp.pack6Price = prices[5];
        Tap("Restore", inapp.RestorePurchases, coinBuy);
        Make<iCloudUse>("iCloud");

        SkinManager shop = Make<SkinManager>("SkinManager");
        shop.skins = new List<Skin> {
            new Skin { sprite = Blank(), color = new Color(0.2f, 0.6f, 1f), type = SkinType.MONEY, cost = 0, turboDuration = 5, turboReLoad = 45, skinId = 0 },
            new Skin { sprite = Blank(), color = new Color(0.3f, 0.8f, 0.3f), type = SkinType.MONEY, cost = 40, turboDuration = 3, turboReLoad = 30, skinId = 1 },
            new Skin { sprite = Blank(), color = new Color(1f, 0.6f, 0.1f), type = SkinType.MONEY, cost = 120, turboDuration = 8, turboReLoad = 50, skinId = 2 },
            new Skin { sprite = Blank(), color = new Color(0.6f, 0.3f, 0.9f), type = SkinType.MONEY, cost = 500, turboDuration = 10, turboReLoad = 60, skinId = 3 },
        };
        // SkinManager.Start fills skinGridItems[i] with skins[i], so the items must be added in
        // the same order as the skins. Each item's children are named after its skinId, for
        // example Skin2Image, Buy2, Use2 and Cancel2.
        foreach (Skin skin in shop.skins)
        {
            string n = "Skin" + skin.skinId;
            SkinGridItem item = Make<SkinGridItem>(n);
            item.skinImage = Make<Image>(n + "Image", item.gameObject);
            item.skinShadow = Make<Image>(n + "Shadow", item.gameObject);
            item.progresTurboTime = Make<Image>(n + "TurboBar", item.gameObject);
            item.progresReload = Make<Image>(n + "ReloadBar", item.gameObject);
            item.buyBtn = Tap("Buy" + skin.skinId, item.Buy, item.gameObject).gameObject;
            item.costTxt = Make<Text>(n + "Cost", item.buyBtn);
            item.useBtn = Tap("Use" + skin.skinId, item.Use, item.gameObject).gameObject;
            item.cancelBtn = Tap("Cancel" + skin.skinId, item.Cancel, item.gameObject).gameObject;
            skinItems.Add(item);
        }
        // SkinGridItem leaves skin 0's item alone when the selection moves, so the other items'
        // buttons refresh it, as their onClick lists in the scene do.
        SkinGridItem first = skinItems[0];
        // For skins 1 to 3 this gives nine buttons (Buy1..Buy3, Use1..Use3 and Cancel1..Cancel3)
        // that also call SetButtons on skin 0's item.
        foreach (string tap in new[] { "Buy", "Use", "Cancel" })
            foreach (Skin skin in shop.skins.Skip(1))
                buttons[tap + skin.skinId].onClick.AddListener(first.SetButtons);
        // The same list object is assigned, not a copy.
        shop.skinGridItems = skinItems;

        ads = Make<AdvertisementManager>("AdvertisementManager");
        ads.adServer = adServer;
        ads.parent = Panel("AdPanel", false);
        ads.image = Make<Image>("AdBanner", ads.parent);
        // The banner is given a 600 by 300 RectTransform.
        ads.image.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(600, 300);
        // Added straight to buttons instead of through Tap, so this constructor attaches no
        // listener to it.
        buttons["AdBanner"] = ads.image.gameObject.AddComponent<Button>();
        Tap("CloseAd", ads.CloseAd, ads.parent);
        GameObject iconHolder = Panel("MiniIconHolder", false);
        ads.miniIcon = Make<RawImage>("MiniIcon", iconHolder);
        buttons["MiniIcon"] = ads.miniIcon.gameObject.AddComponent<Button>();
        ads.iconText = Make<Text>("MiniIconText", iconHolder);
        // Hidden separately, so it stays out of sight even when its holder panel is opened.
        ads.iconText.gameObject.SetActive(false);

        Make<NotificationController>("NotificationController");
        Make<NotificationManager>("NotificationManager");

        joystick = Make<MoveJoystick>("Joystick");
        joystick.movementRange = 100;
        joystick.buttonBack = Make<RectTransform>("JoystickBack", joystick.gameObject);
        joystick.buttonBack.position = new Vector3(150, 150, 0);
        joystick.buttonKnob = Make<RectTransform>("JoystickKnob", joystick.gameObject);
        // The knob starts centred on the back at (150, 150), and movementRange 100 is the
        // joystick's drag range.
        joystick.buttonKnob.position = joystick.buttonBack.position;
    }

    /// <summary>
    /// A 64 by 64 texture used in full, with its pivot at the centre.
    /// </summary>
    static Sprite Blank() => Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));

    /// <summary>
    /// Without a parent the new object stays at the root. The added component is what comes back,
    /// not the GameObject.
    /// </summary>
    static T Make<T>(string name, GameObject parent = null) where T : Component
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.parent = parent.transform;
        return go.AddComponent<T>();
    }

    Button Tap(string name, Action onClick, GameObject parent = null)
    {
        // Registration and listener happen together, so every button made here is tappable by name
        // at once.
        Button button = buttons[name] = Make<Button>(name, parent);
        button.onClick.AddListener(onClick);
        return button;
    }

    GameObject Panel(string name, bool open)
    {
        // A bare GameObject, opened or closed as asked, and recorded for Show.
        GameObject panel = new GameObject(name);
        panel.SetActive(open);
        panels.Add(panel);
        return panel;
    }

    /// <summary>Pointer down and drag on the joystick at screen point (x, y).</summary>
    public void Drag(float x, float y)
    {
        // One event object carries the same point to both calls, so the drag begins where the
        // pointer went down.
        PointerEventData data = new PointerEventData { position = new Vector2(x, y) };
        joystick.OnPointerDown(data);
        joystick.OnDrag(data);
    }

    /// <summary>Taps the button; a hidden or not interactable one takes no tap.</summary>
    public bool Click(string name)
    {
        // An unknown name, a button whose object or any parent is inactive, and a non-interactable
        // button all give false, and no listener runs.
        if (!buttons.TryGetValue(name, out Button button) || !button.gameObject.activeInHierarchy || !button.interactable)
            return false;
        button.onClick.Invoke();
        return true;
    }

    /// <summary>
    /// Writes the field directly. An empty string leaves the stored name as it is, because
    /// setPlayerName skips empty text.
    /// </summary>
    public void Type(string text) => nameField.text = text;

    /// <summary>Runs 60 frames a second of game time, in step with the clock when realTime.</summary>
    public void Run(float seconds, bool realTime = false)
    {
        Stopwatch clock = Stopwatch.StartNew();
        // Rounded to whole frames. For example, 0.5 s gives 30 frames, 0.01 s gives 1 (0.6 rounds
        // up), and 0.005 s gives 0.
        int frames = (int)Math.Round(seconds * 60);
        for (int i = 1; i <= frames; i++)
        {
            Engine.Frame();
            // Frame i is due at i*1000/60 ms, using integer division. For example, frame 30 is due
            // at 500 ms; if 480 ms have passed, the loop sleeps 20 ms. When the loop runs late it
            // does not sleep, and no frame is skipped. Without realTime, the frames run as fast as
            // they can.
            int ahead = i * 1000 / 60 - (int)clock.ElapsedMilliseconds;
            if (realTime && ahead > 0) Thread.Sleep(ahead);
        }
    }

    public string Show()
    {
        StringBuilder sb = new StringBuilder();
        // One line per Text, with line breaks shown as " | ", for example "BestScore: Best Score |
        // 0", and "(hidden)" added when the object is inactive.
        foreach (Text text in Engine.FindAll<Text>())
            sb.AppendLine(text.gameObject.name + ": " + text.text.Replace("\n", " | ") + (text.gameObject.activeInHierarchy ? "" : " (hidden)"));
        sb.AppendLine("open: " + string.Join(", ", panels.Where(p => p.activeInHierarchy).Select(p => p.name)));
        // Uses the same test as Click, so every name listed here is one Click would accept.
        sb.AppendLine("buttons: " + string.Join(", ", buttons.Keys.Where(b => buttons[b].gameObject.activeInHierarchy && buttons[b].interactable)));
        // Casting to Vector2 prints the position and heading in the stub's "(x, y)" form with two
        // decimals.
        sb.AppendLine("player: " + (game.gameState == GameState.InGame ? "in a round" : "not in a round")
            + " at " + (Vector2)player.transform.position + " heading " + (Vector2)player.direction);
        return sb.ToString();
    }
}
