// The host's part, a stand-in for what the Unity engine and its editor do around the scripts: it builds the
// scenes as the engine would load them, and plays them from typed commands in place of the engine's input,
// physics contacts and screen.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    /// <summary>
    /// Builds Main first, then hands each console line to Run until input ends or Application.Quit
    /// has set quitRequested, which is checked before each read.
    /// </summary>
    public static void Main()
    {
        Start();
        string line;
        while (!Application.quitRequested && (line = Console.ReadLine()) != null) Run(line);
    }

    /// <summary>Registers the scenes and loads Main, as the engine does at start.</summary>
    public static void Start()
    {
        // Reset destroys every object, kept ones too, and sets time, gravity and input back, so a
        // second call (the tests make one) starts a fresh run.
        Engine.Reset();
        // Each builder runs at the end of the frame that loads its name; Frame looks the name up
        // with the indexer, so loading an unregistered name throws KeyNotFoundException outside
        // any Send, where nothing catches it.
        Engine.scenes["Main"] = MainScene;
        for (int i = 1; i <= 5; i++) Engine.scenes["Stage" + i] = StageScene;
        Engine.scenes["End"] = EndScene;
        // LoadScene only records the name; the next frame destroys the old objects and builds
        // Main, and Frames adds one more frame so Main's scripts get Start.
        SceneManager.LoadScene("Main");
        Frames(1);
    }

    public static void Run(string line)
    {
        // Splits into at most two parts, the command word and the rest, so "type Ann Lee" keeps
        // its space; a blank line gives no words, and the null from FirstOrDefault falls to the
        // help text.
        var words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        var arg = words.Length > 1 ? words[1] : "";
        switch (words.FirstOrDefault())
        {
            case "wait":
                // int.Parse throws on a missing or non-numeric count, and nothing here catches it,
                // so Main ends.
                Frames(int.Parse(arg));
                break;
            case "key":
                var key = arg.Split(' ');
                if (!Enum.TryParse<KeyCode>(key[0], out var code))
                {
                    Console.WriteLine("no key " + key[0]);
                    break;
                }
                // Press sets the key held and down; Frame clears down at the end of every frame,
                // so GetKeyDown sees it in the first frame only, while GetAxisRaw sees it until
                // Release. "key RightArrow 25" holds right for 25 frames of 0.02 s.
                Input.Press(code);
                Frames(key.Length > 1 ? int.Parse(key[1]) : 1);
                Input.Release(code);
                break;
            case "click":
                // GetMethod without binding flags finds only public methods, so only public
                // UiManager methods count as buttons; SendMessage calls that name on every
                // component of the object, and Send logs what the method throws.
                var button = typeof(UiManager).GetMethod(arg);
                if (button == null) Console.WriteLine("no button " + arg);
                else
                {
                    G.UiManager.gameObject.SendMessage(arg);
                    Frames(1);
                }
                break;
            case "type":
                if (G.UiManager.result_Rank_Init == null) Console.WriteLine("no input field here");
                else G.UiManager.result_Rank_Init.text = arg;
                break;
            case "land":
            case "bump":
            case "touch":
                // Only active, undestroyed objects can be met, so hidden pages and taken items are
                // skipped; among several of one name, such as bullet copies, the earliest in
                // Engine.objects wins.
                var other = Engine.objects.FirstOrDefault(o => o.name == arg && o.activeInHierarchy);
                if (other == null || G.playerManager == null) Console.WriteLine("no " + arg + " here");
                else
                {
                    Contact(words[0], G.playerManager.gameObject, other);
                    Frames(1);
                }
                break;
            case "show":
                Console.WriteLine(Engine.scene);
                foreach (var o in Engine.objects.Where(o => o.activeInHierarchy))
                {
                    var text = o.GetComponent<TextMeshProUGUI>()?.text ?? o.GetComponent<TMP_InputField>()?.text;
                    Console.WriteLine($"  {o.name} {o.transform.position} {o.transform.rotation.eulerAngles}" + (text == null ? "" : $" \"{text}\""));
                }
                break;
            default:
                Console.WriteLine("commands: wait N, key KEY [N], click METHOD, type TEXT, land NAME, bump NAME, touch NAME, show");
                break;
        }
    }

    /// <summary>Runs count frames, and one more when the last one loaded a scene, so that it is on screen.</summary>
    static void Frames(int count)
    {
        // Only the last frame's result counts: after an earlier load the remaining frames already
        // send Start. A click that loads Stage1 with Frames(1) runs two frames, and the second
        // starts the stage's scripts.
        bool loaded = false;
        for (int i = 0; i < count; i++) loaded = Engine.Frame();
        if (loaded) Engine.Frame();
    }

    /// <summary>The player meets other: a trigger, or a contact whose normal points from other to the player.
    /// A landing meets other against gravity, so the player is put on top of it (or under it when gravity is
    /// reversed); a bump meets it from the side the player is on. As when a face meets a face, the contact has
    /// four points with one normal.</summary>
    static void Contact(string how, GameObject player, GameObject other)
    {
        // A trigger goes both ways, other first, and each side gets the other's Collider.
        if (how == "touch")
        {
            other.SendMessage("OnTriggerEnter", player.GetComponent<Collider>());
            player.SendMessage("OnTriggerEnter", other.GetComponent<Collider>());
            return;
        }
        var away = player.transform.position - other.transform.position;
        // A bump keeps only the horizontal part of away, so a player straight above other gets a
        // zero normal; a landing's normal points against gravity.
        var normal = how == "bump" ? new Vector3(away.x, 0, away.z).normalized : Physics.gravity.y < 0 ? Vector3.up : Vector3.down;
        // Example: other at (2, -1, 0) under normal gravity puts the player at (2, 0, 0); a bump
        // leaves the player where it is.
        if (how == "land") player.transform.position = other.transform.position + normal;
        // The point lies half a unit from the player toward other, (2, -0.5, 0) in the example,
        // and the same point is passed four times.
        var contact = new ContactPoint { point = player.transform.position - normal * 0.5f, normal = normal };
        player.SendMessage("OnCollisionEnter", new Collision(other.GetComponent<Collider>(), contact, contact, contact, contact));
    }

    /// <summary>
    /// The Transform keeps world positions, so a parent does not shift the object; it only makes
    /// the object inactive whenever the parent is.
    /// </summary>
    static GameObject Object(string name, float x = 0, float y = 0, float z = 0, Transform parent = null)
    {
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, y, z);
        go.transform.parent = parent;
        return go;
    }

    static TextMeshProUGUI Text(string name, string text, Transform parent = null)
    {
        var t = Object(name, parent: parent).AddComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    /// <summary>
    /// Pages start inactive; their text is only what show prints, and click never reads it.
    /// </summary>
    static GameObject Page(string name, string text)
    {
        var page = Text(name, text).gameObject;
        page.SetActive(false);
        return page;
    }

    static void MainScene()
    {
        Object("GameManager").AddComponent<GameManager>();
        var ui = Object("UiManager").AddComponent<UiManager>();
        ui.startPage = Page("StartPage", "BtnGameStart");
        ui.helpPage = Page("HelpPage", "Arrow keys move; tap twice to use an item; R restarts; F5 skips a stage");
        ui.rankingPage = Page("RankingPage", "");
        ui.rankingText = ui.rankingPage.GetComponent<TextMeshProUGUI>();
    }

    static void EndScene()
    {
        var ui = Object("UiManager").AddComponent<UiManager>();
        ui.result_Rank_Init = Object("NicknameField").AddComponent<TMP_InputField>();
        Text("Buttons", "BtnRankAdd BtnMain");
    }

    static void StageScene()
    {
        var ui = Object("UiManager").AddComponent<UiManager>();
        ui.score = Text("ScoreText", "");
        ui.timer = Text("TimerText", "");
        ui.stage = Text("StageText", "");
        ui.lifeCpuntTransform = Object("Life").transform;
        ui.lifeCount = new List<GameObject>();
        ui.resultPage = Object("ResultPage");
        var result = ui.resultPage.transform;
        ui.result_Clear_Time = Text("ClearTime", "", result);
        ui.result_Current_Score = Text("CurrentScore", "", result);
        ui.result_Left_Life = Text("LeftLife", "", result);
        ui.result_Current_Stage = Text("CurrentStage", "", result);
        Text("NextStageButton", "NextStage", result);
        // ResultPage is deactivated after its children are made, so activeInHierarchy hides them
        // with it.
        ui.resultPage.SetActive(false);

        var stageManager = Object("StageManager").AddComponent<StageManager>();
        stageManager.Dash_Power = 8;
        stageManager.DoubleJump_Power = 10;

        var player = Object("Player", 0, 1, 0);
        player.AddComponent<Rigidbody>();
        player.AddComponent<Collider>();
        var playerManager = player.AddComponent<PlayerManager>();
        // At moveSpeed 5, 25 frames of 0.02 s move 2.5 units; the tests expect a plain landing to
        // give an upward speed of 8.
        playerManager.moveSpeed = 5;
        playerManager.jumpPower = 8;
        player.AddComponent<PlayerMovement>();
        player.AddComponent<PlayerOnColliderEvent>();
        var camera = Object("Camera", 0, 3, -10).AddComponent<CameraMovement>();
        camera.target = player.transform;
        camera.followSpeed = 2;

        // One block per BlockType at y -1, two units apart: value 0 at x -8, value 1 at -6, and so
        // on.
        foreach (var type in Enum.GetValues<BlockType>())
        {
            var block = Object(type.ToString(), 2 * (int)type - 8, -1, 0).AddComponent<Block>();
            block.gameObject.AddComponent<Collider>();
            block.blockType = type;
            block.moveSpeed = 1;
            if (type == BlockType.Move) block.wayPoint = new[] { Object("MovePoint1", 6, -1, 3).transform, Object("MovePoint2", 6, -1, -3).transform };
            if (type == BlockType.Straight) block.transform.rotation = Quaternion.Euler(new Vector3(0, 90, 0));
        }

        // Skip(1) leaves out the first ItemType value, so it gets no object; the others sit at y
        // 1, value 1 at x -4.
        foreach (var type in Enum.GetValues<ItemType>().Skip(1))
        {
            var item = Object(type.ToString(), 2 * (int)type - 6, 1, 0);
            item.tag = "Item";
            item.AddComponent<Collider>();
            item.AddComponent<Item>().itemType = type;
            if (type == ItemType.Turn) item.GetComponent<Item>().direction = new Vector3(0, 90, 0);
            var movement = item.AddComponent<ItemMovement>();
            movement.moveSpeed = 0.5f;
            movement.height = 0.5f;
            movement.rotateSpeed = 90;
            movement.ac = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0));
        }

        var recon = Enemy("Recon", EnemyType.Recon, 18);
        recon.wayPoint = new[] { Object("ReconPoint1", 16).transform, Object("ReconPoint2", 20).transform };
        Enemy("Rush", EnemyType.Rush, 13).rushCooltime = 1;
        var fire = Enemy("Fire", EnemyType.Fire, 25);
        // Turned -90 degrees about y, Fire's forward is -x; its shot position, at x 24, copies
        // that rotation.
        fire.transform.rotation = Quaternion.Euler(new Vector3(0, -90, 0));
        fire.bulletShotPosition = Object("ShotPosition", 24, 0, 0, fire.transform).transform;
        fire.bulletShotPosition.rotation = fire.transform.rotation;
        fire.shotCooltime = 2;
        // The prefab is not in Engine.objects, so frames never reach it and contact commands
        // cannot find it; only Instantiate's copies, named Bullet(Clone), are in the scene.
        fire.bulletObject = GameObject.Prefab("Bullet");
        fire.bulletObject.AddComponent<Rigidbody>().useGravity = false;
        fire.bulletObject.AddComponent<Collider>();
        fire.bulletObject.AddComponent<Bullet>().moveSpeed = 5;
    }

    static Enemy Enemy(string name, EnemyType type, float x)
    {
        var enemy = Object(name, x).AddComponent<Enemy>();
        enemy.gameObject.AddComponent<Collider>();
        enemy.enemyType = type;
        return enemy;
    }
}
