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
        Application.dataPath = Directory.CreateTempSubdirectory().FullName;
        Program.Start();
    }

    static void Play(params string[] commands)
    {
        foreach (var command in commands) Program.Run(command);
    }

    static GameObject Find(string name) => Engine.objects.FirstOrDefault(o => o.name == name);
    static string Text(string name) => Find(name).GetComponent<TextMeshProUGUI>().text;
    static int Hearts => Engine.objects.Count(o => o.name == "HeartImage(Clone)");
    static Transform Player => G.playerManager.transform;
    static Vector3 Velocity => G.playerManager.GetComponent<Rigidbody>().velocity;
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
        Assert.Equal(2.5f, Player.position.x, 1);
        Assert.True(Vector3.Distance(camera.position, Player.position) < gap);
        Play("key LeftArrow 10");
        Assert.Equal(1.5f, Player.position.x, 1);

        Play("touch Turn", "wait 40");
        Assert.Equal(-2, Player.position.x, 2);
        Play("key RightArrow 25");
        Assert.Equal(-2, Player.position.x, 2);
        Assert.Equal(-2.5, Player.position.z, 1);
    }
}
