/*
 * Marks a platform's kind for the player's collision handler and moves Move blocks back and forth
 * between two waypoints. Update starts a leg whenever none is running; each leg eases from the
 * current position to the next waypoint, then advances index.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public enum BlockType { Nomal, Jump, Temp, Reverse, Straight, Spike, Slow, Move }

public class Block : MonoBehaviour
{
    public BlockType blockType;
    public Transform[] wayPoint;
    Coroutine patrol;

    public float moveSpeed;
    int index;
    private void Update()
    {
        if(blockType == BlockType.Move && patrol == null)
        {
            patrol = StartCoroutine(PatrolMovement());
        }
    }

    IEnumerator PatrolMovement()
    {
        float timer = 0;
        Vector3 start = transform.position;
        // index % 2 alternates the target between wayPoint[0] and wayPoint[1], so the array needs
        // at least two entries.
        Vector3 end = wayPoint[index % 2].position;

        // moveSpeed is the leg's duration in seconds, not a speed: with moveSpeed 2, timer /
        // moveSpeed reaches 1 after two seconds.
        while(timer < moveSpeed)
        {
            timer += Time.deltaTime;
            transform.position = Vector3.Lerp(start, end, timer / moveSpeed);
            yield return null;
        }
        index++;
        patrol = null;
    }
}
