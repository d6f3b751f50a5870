/*
 * Holds the player's shared tuning and state flags, plus the movement, collision and camera
 * components, which register themselves on Start. Die restores downward gravity, then either
 * returns to Main when no lives remain or spends a life and reloads the current stage. ItemTurn
 * runs three coroutines at once: the player and camera rotate toward the given Euler angles over
 * about 0.67 s while the player slides to the given point over 0.5 s, with stopMovement blocking
 * input meanwhile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayerManager : MonoBehaviour
{
    [HideInInspector]
    public PlayerMovement pm;

    [HideInInspector]
    public PlayerOnColliderEvent poce;

    [HideInInspector]
    public CameraMovement cm;

    public ItemType currentItem;
    public float moveSpeed;
    public float jumpPower;
    public bool turning;
    public bool stopMovement;
    public bool touchWall;

    private void Awake()
    {
        G.playerManager = this;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.R))
        {
            Die();
        }
    }
    public void Die()
    {
        if(Physics.gravity.y > 0)
        {
            Physics.gravity *= -1;
        }

        // The last life is already spent when the count is 0, so the run ends here and the
        // persistent StageManager is destroyed for a fresh run.
        if (G.stageManager.lifeCount <= 0)
        {

            Destroy(G.stageManager.gameObject);
            SceneManager.LoadScene("Main");
            return;
        }
        G.stageManager.LifeSub();
        G.stageManager.enemies.Clear();
        // stage is zero-based, so stage 0 reloads "Stage1".
        SceneManager.LoadScene("Stage" + (G.stageManager.stage + 1));
    }

    public void ItemTurn(Vector3 pos, Vector3 rot)
    {
        StartCoroutine(TurnCoroutine(pm.transform, rot));
        StartCoroutine(TurnCoroutine(cm.transform, rot));
        StartCoroutine(FixPosition(pm.transform, pos));
    }

    public IEnumerator FixPosition(Transform tr, Vector3 endPos)
    {
        stopMovement = true;


        float timer = 0;
        Vector3 start = tr.position;
        Vector3 end = endPos;

        while (timer < 1)
        {
            timer += Time.deltaTime * 2;


            // Only x and z are eased: start and end take the current height each frame, so falling
            // or bouncing goes on under physics.
            end.y = tr.position.y;
            start.y = tr.position.y;

            tr.position = Vector3.Lerp(start, end, timer);
            yield return null;
        }
        stopMovement = false;
    }

    public IEnumerator TurnCoroutine(Transform tr, Vector3 rot)
    {

        float timer = 0;

        Quaternion start = tr.rotation;

        Quaternion end = Quaternion.Euler(rot);

        while (timer < 1)
        {
            timer += Time.deltaTime * 1.5f;

            tr.rotation = Quaternion.Lerp(start, end, timer);
            yield return null;
        }
    }
}
