/*
 * Keeps game-wide state: a ranking saved as JSON next to the game data, and the list of live
 * bullets. The first instance registers in G and survives scene loads; later copies destroy
 * themselves. F5 skips to the next stage. A new result is appended by AddRankData, then QuickSort
 * orders the ranking best first and SaveRankData writes it.
 */
using System.Collections.Generic;
using UnityEngine;
using System.IO;

/// <summary>
/// Scores and nicknames are parallel lists: entry i of each belongs to the same result, so both
/// must always be changed together.
/// </summary>
[System.Serializable]
public class Rank_Data
{
    public List<int> score = new List<int>();
    public List<string> nickname = new List<string>();
}

public class GameManager : MonoBehaviour
{
    string Rank_Data_File_Path;
    string Rank_Data_File_Name = "RANKDATA.txt";
    public List<Bullet> bullets = new List<Bullet>();
    public Rank_Data rank_ = new Rank_Data();

    private void Awake()
    {

        Rank_Data_File_Path = Application.dataPath + "/";
        LoadRankData();

        if (G.gameManager == null)
        {
            G.gameManager = this;

            DontDestroyOnLoad(gameObject);
        }

        else if (G.gameManager != this)
        {
            Destroy(gameObject);
        }


    }


    private void Update()
    {   
        if (Input.GetKeyDown(KeyCode.F5))
        {
            if(G.stageManager != null)
            {
                G.stageManager.NextStage();
            }
        }
    }

    public void SaveRankData()
    {
        File.WriteAllText(Rank_Data_File_Path + Rank_Data_File_Name, JsonUtility.ToJson(rank_));
    }

    public void LoadRankData()
    {
        // On first run the empty ranking is written, so the file exists from then on.
        if (!File.Exists(Rank_Data_File_Path + Rank_Data_File_Name))
        {
            SaveRankData();
            return;
        }

        rank_ = JsonUtility.FromJson<Rank_Data>(File.ReadAllText(Rank_Data_File_Path + Rank_Data_File_Name));
    }

    public void AddRankData(int _score, string _nickname)
    {
        rank_.score.Add(_score);
        rank_.nickname.Add(_nickname);
    }

    /// <summary>
    /// Sorts the inclusive range L..R in descending order; called with 0 and Count - 1, so an empty
    /// list (R = -1) or a single entry is left as it is.
    /// </summary>
    public void QuickSort(List<int> Score, int L, int R)
    {
        if (L < R)
        {
            int q = Partition(Score, L, R);
            QuickSort(Score, L, q - 1);
            QuickSort(Score, q + 1, R);
        }
    }

    /// <summary>
    /// Uses the last entry as the pivot and moves entries greater than or equal to it to the front,
    /// swapping nicknames alongside scores. For [3, 5, 1] the pivot 1 stays last and returns 2; the
    /// next call on [3, 5] swaps them, giving [5, 3, 1].
    /// </summary>
    public int Partition(List<int> Score, int L, int R)
    {
        int x = Score[R]; //기준점

        int i = L - 1;
        int temp;
        string temp_Nickname;

        for (int j = L; j <= R - 1; j++)
        {
            if (Score[j] >= x)
            {
                i++;
                temp = rank_.score[i];
                rank_.score[i] = rank_.score[j];
                rank_.score[j] = temp;

                temp_Nickname = rank_.nickname[i];
                rank_.nickname[i] = rank_.nickname[j];
                rank_.nickname[j] = temp_Nickname;
            }
        }

        temp = rank_.score[i + 1];
        rank_.score[i + 1] = rank_.score[R];
        rank_.score[R] = temp;

        temp_Nickname = rank_.nickname[i + 1];
        rank_.nickname[i + 1] = rank_.nickname[R];
        rank_.nickname[R] = temp_Nickname;
        return i + 1;
    }

    public Bullet CreateBullet(GameObject bulletObject, Vector3 pos, Quaternion rot)
    {
        Bullet bullet = Instantiate(bulletObject, pos, rot).GetComponent<Bullet>();
        // Keeping the bullet in the list lets DeleteBullet remove it again when it hits something.
        bullets.Add(bullet);
        return bullet;
    }

    public void DeleteBullet(GameObject bulletObject)
    {
        bullets.Remove(bulletObject.GetComponent<Bullet>());
        Destroy(bulletObject);
    }
}
