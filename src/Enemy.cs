/*
 * Drives one enemy by its type: Recon walks between two waypoints, Rush lunges past a nearby
 * player, and Fire shoots bullets on a cooldown. Each behaviour runs as a coroutine whose handle
 * stays set while it runs, so Activity, called every frame, starts a new one only after the last
 * has cleared its handle. Enemies add themselves to StageManager's list on Start and leave it
 * through Die, which also scores the kill.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum EnemyType { Recon, Rush, Fire }

public class Enemy : MonoBehaviour
{
    [Header("공용")]
    public EnemyType enemyType;
    public int maxHealth;
    public int health;   

    [Header("정찰")]
    public Transform[] wayPoint;
    Coroutine patrol;
    int index;

    [Header("돌진")]
    public float rushCooltime, rushTime = 0.5f;  
    Coroutine rush;

    [Header("슈터")]
    public GameObject bulletObject;
    public float shotCooltime;
    public Transform bulletShotPosition;
    Coroutine shot;

    public void Update()
    {
        Activity();
    }

    private void Start()
    {
        G.stageManager.enemies.Add(this);
    }

    public void Activity()
    {
        switch (enemyType)
        {
            case EnemyType.Recon:
                if(patrol == null)
                {
                    patrol = StartCoroutine(PatrolMovement());
                }
                break;

            case EnemyType.Rush:
                if (rush == null)
                {
                    rush = StartCoroutine(RushMovement());
                }
                break;

            case EnemyType.Fire:
                if(shot == null)
                {
                    shot = StartCoroutine(Shot());
                }
                break;
            default:
                break;
        }

    }

    /// <summary>
    /// Fires at once, then holds the handle for shotCooltime seconds, so one bullet is spawned per
    /// cooldown.
    /// </summary>
    IEnumerator Shot()
    {
        G.gameManager.CreateBullet(bulletObject, bulletShotPosition.position, bulletShotPosition.rotation);
        yield return new WaitForSeconds(shotCooltime);
        shot = null;
    }

    /// <summary>
    /// Lunges only while the player is within 10 units, and targets a point one unit beyond the
    /// player so the enemy overshoots instead of stopping on them.
    /// </summary>
    IEnumerator RushMovement()
    {
        Vector3 pos = G.playerManager.pm.transform.position;

        if (Vector3.Distance(transform.position, pos) > 10)
        {
            rush = null;
            yield break;
        }

        float timer = 0;
        Vector3 start = transform.position;
        Vector3 end = pos;

        // Before a turn the stage runs along x, after one along z, so the overshoot is added on
        // the axis the player moves on.
        if (!G.playerManager.turning)
        {
            float value = pos.x - transform.position.x > 0 ? 1 : -1;
            end.x += value;
        }
        else
        {
            float value = pos.z - transform.position.z > 0 ? 1 : -1;
            end.z += value;
        }


        // The enemy keeps its own height and never follows the player up or down.
        end.y = transform.position.y;

        while (timer < rushTime)
        {
            timer += Time.deltaTime;
            float value = timer / rushTime;
            // Sine easing makes the lunge fast at first and slow at the end: at half of rushTime
            // the enemy has covered sin(45°), about 71% of the way.
            value = Mathf.Sin(value * Mathf.PI * 0.5f);
            transform.position = Vector3.Lerp(start, end, value);
            yield return null;
        }

        yield return new WaitForSeconds(rushCooltime);
        rush = null;

    }

    /// <summary>
    /// Each leg faces the next waypoint, at the enemy's own height, and takes two seconds, since
    /// timer grows by half of deltaTime toward 1.
    /// </summary>
    IEnumerator PatrolMovement()
    {
        float timer = 0;
        Vector3 start = transform.position;
        Vector3 end = wayPoint[index % 2].position;
        end.y = transform.position.y;
        transform.LookAt(end);

        while (timer < 1f)
        {
            timer += Time.deltaTime * 0.5f;
            transform.position = Vector3.Lerp(start, end, timer);
            yield return null;
        }
        index++;

        patrol = null;
    }
    public void Die()
    {
        G.stageManager.DestroyEnemy(this);
    }
}
