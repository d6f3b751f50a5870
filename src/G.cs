/*
 * Static references through which the managers and UI find one another.
 */
using UnityEngine;

public class G : MonoBehaviour
{
    public static PlayerManager playerManager;
    public static GameManager gameManager;
    public static StageManager stageManager;
    public static UiManager UiManager;
}
