/*
 * Keeps the run's state across scenes: stage index, score, per-stage play time, lives and the
 * enemies alive in the current stage. The first instance registers in G and persists; later copies
 * destroy themselves. Killing the last enemy pauses the game and shows the result page, whose
 * button leads to NextStage. Lives are mirrored by heart images in UiManager's list, rebuilt
 * whenever a new scene's list is empty.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class StageManager : MonoBehaviour
{
    GameObject heart;

    const int ENEMY_DROP_SCORE = 150;
    const int STAGE_COUNT = 5;

    public List<Enemy> enemies = new List<Enemy>();
    public int dataScore;
    public int stage;
    public float totalPlayTime;
    public float[] stagePlayTime = new float[STAGE_COUNT];

    public int lifeCount;
    public int MAX_LIFE = 10;

    /// <summary>
    /// Setting Score also starts the UI's counting animation toward the new value.
    /// </summary>
    public int Score
    {   
        get
        {
            return dataScore;
        }
        set
        {
            G.UiManager.ScoreUpdate(value);
            dataScore = value;
        }
    }

    public float Dash_Power;
    public float DoubleJump_Power;

    private void Awake()
    {
        if (G.stageManager == null)
        {
            G.stageManager = this;
            DontDestroyOnLoad(gameObject);

            stage = 0;
            Score = 0;
            totalPlayTime = 0;
            stagePlayTime = new float[STAGE_COUNT];
            lifeCount = MAX_LIFE;
            enemies = new List<Enemy>();
        }

        else if (G.stageManager != this)
        {
           Destroy(gameObject);
        }
    }

    private void Start()
    {
        heart = Resources.Load("Prefebs/ETC/HeartImage") as GameObject;
    }

    private void Update()
    {
        if(stage < STAGE_COUNT)
        {
            stagePlayTime[stage] += Time.deltaTime;
            // Shown as minutes : seconds: 75.3 s reads "01 : 15".
            G.UiManager.timer.SetText(string.Format("{0:00} : {1:00}", (int)(stagePlayTime[stage] / 60), (stagePlayTime[stage] % 60)));
        }

        // A freshly loaded scene has no hearts yet, so they are built from lifeCount.
        if(G.UiManager.lifeCount.Count <= 0)
        {
            LifeUpdate();
        }
    }



    public void NextStage()
    {
        stage++;
        if (Physics.gravity.y > 0)
        {
            Physics.gravity *= -1;
        }

        // After the fifth stage the StageManager destroys itself so the next run starts fresh;
        // Unity then treats the destroyed instance as null, so a StageManager in a later scene
        // takes its place.
        if (stage == STAGE_COUNT)
        {

            Destroy(G.stageManager.gameObject);
            SceneManager.LoadScene("End");


            return;
        }

        enemies.Clear();
        SceneManager.LoadScene("Stage" + (stage + 1));
    }

    public void DestroyEnemy(Enemy enemy)
    {
        enemies.Remove(enemy);
        Score += ENEMY_DROP_SCORE;
        Destroy(enemy.gameObject);
        // Time.timeScale 0 freezes movement and timers until UiManager.NextStage restores it.
        if (enemies.Count <= 0)
        {
            Time.timeScale = 0;
            G.UiManager.UpdateResult();
            G.UiManager.resultPage.SetActive(true);
        }
    }

    public void LifeUpdate()
    {
        for (int i = 0; i < lifeCount; i++)
        {
            GameObject go = Instantiate(heart, Vector3.zero, Quaternion.identity, G.UiManager.lifeCpuntTransform);
            G.UiManager.lifeCount.Add(go);
        }
    }

    public void LifeAdd()
    {
        // At MAX_LIFE the count stays and no heart is added.
        if (lifeCount >= MAX_LIFE)
        {
            return;
        }
        lifeCount++;
        lifeCount = Mathf.Clamp(lifeCount, 0, MAX_LIFE);
        GameObject go = Instantiate(heart, Vector3.zero, Quaternion.identity, G.UiManager.lifeCpuntTransform);
        G.UiManager.lifeCount.Add(go);
    }

    /// <summary>
    /// The hearts list must not be empty here, since the last heart is taken out.
    /// </summary>
    public void LifeSub()
    {
        lifeCount--;
        lifeCount = Mathf.Clamp(lifeCount, 0, MAX_LIFE);
        GameObject go = G.UiManager.lifeCount[G.UiManager.lifeCount.Count - 1];
        G.UiManager.lifeCount.Remove(go);
        Destroy(go);
    }
}
