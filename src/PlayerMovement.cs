/*
 * Moves the player sideways from input, uses a held item on a double tap, and runs the straight
 * launch of Straight blocks. Movement is in the player's local x, so after ItemTurn rotates the
 * player, left and right follow the new facing. An item is used only while PlayerManager holds one
 * and movement is not frozen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PlayerMovement : MonoBehaviour
{
    float axisH;
    float lastAxis;
    Vector3 moveDirection;
    float doubleTapTimer;
    Rigidbody rigid;
    private void Awake()
    {
        rigid = GetComponent<Rigidbody>();
    }

    private void Start()
    {
        G.playerManager.pm = this;
    }

    private void Update()
    {
        if(Input.GetButtonDown("Horizontal") && G.playerManager.currentItem != ItemType.None && G.playerManager.stopMovement == false)
        {
            
            // A second horizontal press within 0.3 s of the first counts as a double tap.
            if(doubleTapTimer >= Time.time)
            {
                // Dash pushes two units up plus Dash_Power sideways in the last pressed direction,
                // in local space; any other held item pushes straight up with DoubleJump_Power.
                Vector3 powerDirection = G.playerManager.currentItem == ItemType.Dash ? Vector3.up * 2 +  transform.TransformDirection(new Vector3(lastAxis, 0, 0).normalized) * G.stageManager.Dash_Power : Vector3.up * G.stageManager.DoubleJump_Power;
                UseItem(powerDirection);
                return;
            }
            doubleTapTimer = Time.time + 0.3f;
        }
    }

    private void FixedUpdate()
    {
        float speed = G.playerManager.moveSpeed;
        axisH = Input.GetAxisRaw("Horizontal");

        if(axisH != 0)
        {
            // lastAxis keeps the last nonzero direction so a dash still has a side after the key
            // is released.
            lastAxis = axisH;
        }

        moveDirection = new Vector3(axisH, 0, 0);
        moveDirection.Normalize();

        if(G.playerManager.stopMovement == false)
        {
            transform.Translate(speed * Time.fixedDeltaTime * moveDirection);
        }


    }

    public void UseItem(Vector3 powerDirection)
    {
        rigid.AddForce(powerDirection, ForceMode.Impulse);
        G.playerManager.currentItem = ItemType.None;
    }

    public void StraightMove(Vector3 forward)
    {
        StartCoroutine(Straight(forward));
    }

    /// <summary>
    /// Gravity is off during the run, which moves 25 units per second along forward for at least
    /// 0.5 s, then goes on until a horizontal key is held or a wall is touched.
    /// </summary>
    IEnumerator Straight( Vector3 forward)
    {
        rigid.useGravity = false;
        G.playerManager.touchWall = false;
        float straightTimer = Time.time + 0.5f;
        while ((axisH == 0 || straightTimer > Time.time) && G.playerManager.touchWall == false){

            transform.position += forward * Time.deltaTime * 25;

            yield return null;
        }
        rigid.useGravity = true;
    }
}
