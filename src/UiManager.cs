/*
 * Drives the current scene's UI: hearts, an animated score, the stage timer and label, the main
 * menu pages, the ranking and the result page. Each scene's instance registers itself as
 * G.UiManager on Awake. Widgets may be unset in scenes that lack them, so the shared methods check
 * for null before writing. Menu buttons hide all pages with Close before showing the chosen one.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UiManager : MonoBehaviour
{
    public List<GameObject> lifeCount;
    public Transform lifeCpuntTransform;

    public TextMeshProUGUI score;

    float oldScore;
    float visualScore;
    Coroutine currentScoreUpdate;

    public TextMeshProUGUI timer;
    public TextMeshProUGUI stage;

    [Header("메인 메뉴")]
    public GameObject startPage;
    public GameObject helpPage;
    public GameObject rankingPage;
    public TextMeshProUGUI rankingText;


    [Header("결과 창")]
    public GameObject resultPage;

    public TextMeshProUGUI result_Clear_Time;
    public TextMeshProUGUI result_Current_Score;
    public TextMeshProUGUI result_Left_Life;
    public TextMeshProUGUI result_Current_Stage;

    [Header("최종 결과 창")]
    public TMP_InputField result_Rank_Init;

    private void Awake()
    {
        G.UiManager = this;
    }

    private void Start()
    {
        if(stage != null && G.stageManager != null)
        {
            stage.SetText(string.Format("stage {0}", G.stageManager.stage + 1));
        }
        if(G.stageManager != null)
        {
            // The score counts up from 0 to the carried-over score as each scene opens.
            ScoreUpdate(G.stageManager.dataScore);
        }
    }

    public void UpdateResult()
    {
        if(G.stageManager != null)
        {
            if (result_Clear_Time != null)
            {
                // Shows the play time of the stage just cleared, formatted like the in-game timer.
                float playTime = G.stageManager.stagePlayTime[G.stageManager.stage];
                result_Clear_Time.SetText(string.Format("{0:00} : {1:00}", (int)playTime / 60, playTime % 60));
            }
            if (result_Current_Score != null)
            {
                result_Current_Score.SetText(string.Format("{0}", G.stageManager.Score.ToString("N0")));
            }
            if (result_Left_Life != null)
            {
                result_Left_Life.SetText(string.Format("{0}", G.stageManager.lifeCount));
            }
            if (result_Current_Stage != null)
            {
                result_Current_Stage.SetText(string.Format("STAGE {0}", G.stageManager.stage + 1));
            }
        }
    }


    public void NextStage()
    {
        // DestroyEnemy paused the game on the result page, so time runs again before the next
        // scene loads.
        Time.timeScale = 1;
        G.stageManager.NextStage();
    }

    public void BtnGameStart()
    {
        SceneManager.LoadScene("Stage1");
    }

    public void BtnMain()
    {
        SceneManager.LoadScene("Main");
    }

    /// <summary>
    /// A change that arrives during an animation stops it and starts again from the value currently
    /// shown, so the display never jumps back.
    /// </summary>
    public void ScoreUpdate(int input)
    {
        if(currentScoreUpdate != null)
        {
            StopCoroutine(currentScoreUpdate);
        }

        currentScoreUpdate = StartCoroutine(ScoreUpdateCoroutine(input));
    }
    

    IEnumerator ScoreUpdateCoroutine(int input)
    {
        float timer = 0;
        oldScore = visualScore;

        while (timer < 1)
        {

            // The count takes half a second: going from 200 to 300, it shows 250 a quarter of a
            // second in.
            timer += Time.deltaTime * 2;
            visualScore = Mathf.Lerp(oldScore, input, timer);
            if(score != null)
            {
                score.SetText(string.Format("SCORE : {0}", visualScore.ToString("N0")));
            }
            yield return null;
        }

        visualScore = input;
        currentScoreUpdate = null;
    }



    public void BtnStart()
    {
        Close();
        startPage.SetActive(true);
    }

    public void BtnHelp()
    {
        Close();
        helpPage.SetActive(true);
    }

    public void BtnRank()
    {
        Close();
        rankingPage.SetActive(true);

        // The ranking is kept sorted best first, so it is listed in its stored order.
        List<string> ranking = new List<string>();
        for (int i = 0; i < G.gameManager.rank_.score.Count; i++)
        {
            ranking.Add(string.Format("{0}. {1} {2}", i + 1, G.gameManager.rank_.nickname[i], G.gameManager.rank_.score[i]));
        }
        rankingText.SetText(string.Join("\n", ranking));
    }

    /// <summary>
    /// Registers the finished run on the End scene: the StageManager destroyed at the end of the run
    /// still holds its score.
    /// </summary>
    public void BtnRankAdd()
    {
        G.gameManager.AddRankData(G.stageManager.Score, result_Rank_Init.text);
        // The new entry is sorted into place with its nickname before the ranking is written to
        // disk.
        G.gameManager.QuickSort(G.gameManager.rank_.score, 0, G.gameManager.rank_.score.Count - 1);
        G.gameManager.SaveRankData();
    }

    public void BtnExit()
    {
        Application.Quit();
    }

    public void Close()
    {
        startPage.SetActive(false);
        helpPage.SetActive(false);
        rankingPage.SetActive(false);
    }
}
