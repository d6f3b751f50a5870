/*
 * xUnit tests that play the example through Program.Run, with the same commands a console user
 * types, and then read Engine.objects, text components and the fields reached through G to check
 * the game's rules. The constructor gives each test a new data folder and calls Program.Start,
 * which resets the static engine state. Engine, Time, Physics and Input are static and shared, so
 * the assembly turns test parallelization off. Find and Text look objects up by name in
 * Engine.objects, which no longer lists destroyed objects, so Find gives null for them.
 */
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the example afresh, with its data in a new folder, and plays it with its commands.</summary>
public class GameTests
{
    public GameTests()
    {
        // FinishedRunsAreRankedBestFirstAndKept expects RANKDATA.txt here to hold empty lists
        // right after Start, which a file left by another test would break.
        Application.dataPath = Directory.CreateTempSubdirectory().FullName;
        Program.Start();
    }

    static void Play(params string[] commands)
    {
        foreach (var command in commands) Program.Run(command);
    }

    static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name);
    static string Text(string name) => Find(name).GetComponent<TextMeshProUGUI>().text;
    /// <summary>
    /// Instantiate names copies with a "(Clone)" suffix, so this counts the heart copies in the
    /// scene.
    /// </summary>
    static int Hearts => Engine.objects.Count(o => o.name == "HeartImage(Clone)");
    static Transform Player => G.playerManager.transform;
    static Rigidbody Body => G.playerManager.GetComponent<Rigidbody>();
    static Vector3 Velocity => Body.velocity;
    static void PlayToEnd()
    {
        // Five F5 presses go from Stage1 through Stage5 to End; each key command runs one frame,
        // plus one after the load.
        for (int i = 0; i < 5; i++) Play("key F5");
    }

    static string[] OpenPages => new[] { "StartPage", "HelpPage", "RankingPage" }.Where(p => Find(p).activeSelf).ToArray();

    [Fact]
    public void MainMenuButtonsOpenOnePageLoadScenesAndQuit()
    {
        Play("click BtnHelp");
        Assert.Equal(new[] { "HelpPage" }, OpenPages);
        Play("click BtnRank");
        Assert.Equal(new[] { "RankingPage" }, OpenPages);
        Play("click BtnStart");
        Assert.Equal(new[] { "StartPage" }, OpenPages);
        Play("click BtnGameStart");
        Assert.Equal("Stage1", Engine.scene);
        Play("click BtnMain");
        Assert.Equal("Main", Engine.scene);
        Play("click BtnExit");
        Assert.True(Application.quitRequested);
    }

    [Fact]
    public void RunStateAndHudLastAcrossScenes()
    {
        Play("click BtnGameStart", "wait 50");
        // 51 frames of 0.02 s after the load is about one second, so the timer shows 00 : 01.
        Assert.Equal(("stage 1", "00 : 01", 10, "SCORE : 0"), (Text("StageText"), Text("TimerText"), Hearts, Text("ScoreText")));
        Play("touch Score", "wait 10");
        Assert.NotEqual("SCORE : 700", Text("ScoreText"));
        Play("wait 20");
        Assert.Equal("SCORE : 700", Text("ScoreText"));
        Play("key R", "wait 30");
        Assert.Equal((9, "SCORE : 700"), (Hearts, Text("ScoreText")));
        Play("key F5", "wait 25");
        Assert.Equal(("stage 2", "00 : 01"), (Text("StageText"), Text("TimerText")));
    }

    [Fact]
    public void ArrowsMovePlayerAlongItsOwnAxisAndCameraFollows()
    {
        Play("click BtnGameStart");
        var camera = Find("Camera").transform;
        var gap = Vector3.Distance(camera.position, Player.position);
        Play("key RightArrow 25");
        // 25 frames × 0.02 s × moveSpeed 5 = 2.5; the 10 frames left take 1.0 back, to 1.5.
        // Precision 1 rounds to one decimal.
        Assert.Equal(2.5f, Player.position.x, 1);
        Assert.True(Vector3.Distance(camera.position, Player.position) < gap);
        Play("key LeftArrow 10");
        Assert.Equal(1.5f, Player.position.x, 1);

        Play("touch Turn", "wait 40");
        Assert.Equal(-2, Player.position.x, 2);
        Play("key RightArrow 25");
        // After the turn the right arrow moves along -z: the same 2.5 units go to z, and x stays
        // at -2.
        Assert.Equal(-2, Player.position.x, 2);
        Assert.Equal(-2.5, Player.position.z, 1);
    }

    [Fact]
    public void ItemsBobSpinAndGiveTheirEffects()
    {
        Play("click BtnGameStart");
        var heal = Find("Heal").transform;
        Play("wait 49");
        Assert.Equal(1.5, heal.position.y, 1);
        Assert.InRange(heal.rotation.eulerAngles.y, 88, 92);
        Play("key R", "touch Score", "touch Heal");
        // Score's 700 plus Heal's 100 make 800, and Heal puts back the heart that R took.
        Assert.Equal((800, 10), (G.stageManager.Score, Hearts));
        Assert.Null(Find("Score"));

        Play("touch Dash", "key RightArrow", "wait 20", "key RightArrow");
        // Two presses 20 frames apart do not dash; a press right after the second does, at
        // Dash_Power 8, and more taps keep 8 rather than adding.
        Assert.Equal(0, Velocity.x);
        Play("key RightArrow");
        Assert.Equal(8, Velocity.x, 2);
        Play("key RightArrow", "key RightArrow");
        Assert.Equal(8, Velocity.x, 2);
        Play("touch DoubleJump");
        var up = Velocity.y;
        Play("key LeftArrow", "key LeftArrow");
        // Two taps of either arrow add DoubleJump_Power 10 to the vertical speed; GetButtonDown is
        // true for both arrows.
        Assert.Equal(10, Velocity.y - up, 0);

        Play("touch Turn", "wait 40");
        Assert.True(G.playerManager.turning);
        Assert.Equal(90, Find("Camera").transform.rotation.eulerAngles.y, 1);
    }

    [Fact]
    public void FloorsAndCeilingsBounceByBlockType()
    {
        Play("click BtnGameStart", "land Nomal");
        // Precision 0 rounds both sides to whole numbers, so Slow's 5.33 only needs the speed to
        // round to 5.
        Assert.Equal(8, Velocity.y, 0);
        Play("land Jump");
        Assert.Equal(12, Velocity.y, 0);
        Play("land Slow");
        Assert.Equal(5.33, Velocity.y, 0);

        Play("land Reverse", "wait 40");
        // Reverse turns gravity upward and rolls the player 180 degrees about z, so a later plain
        // landing gives -8.
        Assert.Equal(9.81f, Physics.gravity.y);
        Assert.Equal(180, Player.localEulerAngles.z, 1);
        Play("land Nomal");
        Assert.Equal(-8, Velocity.y, 0);
    }

    [Fact]
    public void TempVanishesStraightFliesSpikeKillsAndSidesAreWalls()
    {
        Play("click BtnGameStart", "land Temp");
        Assert.Null(Find("Temp"));

        Play("land Straight", "key RightArrow 10");
        Assert.Equal(-1, Player.position.y);
        Assert.InRange(Player.position.x, 8, 10);
        Play("wait 20", "key RightArrow");
        Assert.True(Body.useGravity);
        Play("land Straight", "wait 5", "bump Nomal");
        Assert.True(Body.useGravity);

        Play("land Spike");
        Assert.Equal(9, G.stageManager.lifeCount);
    }

    [Fact]
    public void MoveBlockPatrolsBetweenItsFirstTwoWaypoints()
    {
        Play("click BtnGameStart");
        var move = Find("Move").transform;
        Play("wait 49");
        Assert.Equal(3, move.position.z, 0);
        Play("wait 50");
        Assert.Equal(-3, move.position.z, 0);
    }

    [Fact]
    public void RushEnemyChargesPastThePlayerOnlyWithinTenUnits()
    {
        Play("click BtnGameStart", "wait 30");
        // With the player near x 0, Rush at 13 stays put; after the landing it charges to about x
        // 3.
        Assert.Equal(13, Find("Rush").transform.position.x);
        Play("land Slow", "wait 30");
        Assert.Equal(3, Find("Rush").transform.position.x, 1);

        Play("key R", "touch Turn", "wait 40", "land Slow", "wait 30");
        Assert.Equal(4, Find("Rush").transform.position.x, 1);
        Assert.Equal(-1, Find("Rush").transform.position.z, 1);
    }

    [Fact]
    public void EnemiesPatrolShootKillAndDie()
    {
        Play("click BtnGameStart");
        var recon = Find("Recon").transform;
        Play("wait 99");
        Assert.Equal(16, recon.position.x, 0);
        Assert.Equal(270, recon.rotation.eulerAngles.y, 0);
        Play("wait 10");
        Assert.Equal(90, recon.rotation.eulerAngles.y, 0);
        var bullets = G.gameManager.bullets.Where(b => b != null).ToArray();
        Assert.Equal(2, bullets.Length);
        // The newer shot left x 24 about 0.2 s earlier at 5 units per second, so it is near x 23.
        Assert.Equal(24 - 5 * 0.2, bullets[1].transform.position.x, 0);

        Play("touch Bullet(Clone)");
        Assert.Equal(9, G.stageManager.lifeCount);
        Assert.DoesNotContain(bullets[0], G.gameManager.bullets);
        Play("land Recon");
        Assert.Equal((150, null), (G.stageManager.Score, Find("Recon")));
        Play("bump Rush");
        Assert.Equal(8, G.stageManager.lifeCount);
    }

    [Fact]
    public void DeathsCostLivesUntilTheRunEndsAndANewOneStartsAfresh()
    {
        Play("click BtnGameStart", "touch Score", "land Reverse", "key R");
        Assert.True(Physics.gravity.y < 0);
        Assert.Equal((9, 9, "Stage1"), (G.stageManager.lifeCount, Hearts, Engine.scene));
        for (int i = 0; i < 9; i++) Play("key R");
        Assert.Equal((0, 0), (G.stageManager.lifeCount, Hearts));
        Play("key R");
        Assert.Equal("Main", Engine.scene);
        Play("click BtnGameStart");
        Assert.Equal((10, 10, 0, 0), (G.stageManager.lifeCount, Hearts, G.stageManager.Score, G.stageManager.stage));
    }

    [Fact]
    public void ClearingAStageShowsTheResultAndTheRunGoesOnToTheEnd()
    {
        Play("click BtnGameStart", "wait 50", "land Recon", "land Rush", "land Fire", "wait 10");
        Assert.Equal(0, Time.timeScale);
        Assert.True(Find("ResultPage").activeInHierarchy);
        // Three enemies at 150 each make 450, and timeScale 0 freezes the stage while the result
        // shows.
        Assert.Equal(("00 : 01", "450", "10", "STAGE 1"), (Text("ClearTime"), Text("CurrentScore"), Text("LeftLife"), Text("CurrentStage")));
        Play("click NextStage");
        Assert.Equal(("Stage2", 1f, "stage 2"), (Engine.scene, Time.timeScale, Text("StageText")));
        Play("key F5", "key F5", "key F5");
        Assert.Equal("Stage5", Engine.scene);
        Play("land Reverse", "key F5", "key F5");
        Assert.Equal(("End", -9.81f), (Engine.scene, Physics.gravity.y));
    }

    [Fact]
    public void FinishedRunsAreRankedBestFirstAndKept()
    {
        // JsonUtility writes fields, so the file holds both arrays, empty before any run.
        Assert.Equal("{\"score\":[],\"nickname\":[]}", File.ReadAllText(Path.Combine(Application.dataPath, "RANKDATA.txt")));
        Play("click BtnGameStart", "touch Score");
        PlayToEnd();
        Play("type Ann", "click BtnRankAdd", "click BtnMain", "click BtnGameStart", "touch Score", "touch Heal");
        PlayToEnd();
        Play("type Bob", "click BtnRankAdd", "click BtnMain", "click BtnRank");
        Assert.Equal("1. Bob 800\n2. Ann 700", Text("RankingPage"));
        // Start resets the engine but not dataPath, so the ranking comes back from the file.
        Program.Start();
        Play("click BtnRank");
        Assert.Equal("1. Bob 800\n2. Ann 700", Text("RankingPage"));
    }

    [Fact]
    public void QuickSortKeepsEachNicknameWithItsScoreWhenScoresTie()
    {
        var ranking = G.gameManager;
        foreach (var (score, name) in new[] { (5, "a"), (3, "b"), (5, "c"), (9, "d"), (3, "e") }) ranking.AddRankData(score, name);
        // Sorting the joined name-score pairs makes the check independent of how ties are placed,
        // so it only tests that each name kept its score.
        ranking.QuickSort(ranking.rank_.score, 0, 4);
        Assert.Equal(new[] { 9, 5, 5, 3, 3 }, ranking.rank_.score);
        Assert.Equal(new[] { "a5", "b3", "c5", "d9", "e3" }, ranking.rank_.nickname.Zip(ranking.rank_.score, (n, p) => n + p).Order());
    }
}
