/*
 * Handles everything the player touches. Triggers are pickups or bullets: every pickup adds 100
 * points, Turn starts ItemTurn, Score and Heal take effect at once, and Dash or DoubleJump is
 * stored for PlayerMovement. Collisions bounce the player off floors and ceilings with jumpPower,
 * apply the effect of the block landed on, let the player stomp enemies from above or below, and
 * flag walls through touchWall, which ends a straight run.
 */
using UnityEngine;

public class PlayerOnColliderEvent : MonoBehaviour
{
    float timer;
    Rigidbody rigid;
    private void Awake()
    {
        rigid = GetComponent<Rigidbody>();
    }

    private void Start()
    {
        G.playerManager.poce = this;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Item"))
        {

            Item item = other.GetComponent<Item>();
            G.stageManager.Score += 100;

            switch (item.itemType)
            {
                case ItemType.Turn:

                    // The turn keeps the player's current roll, so a player flipped upside down by
                    // a Reverse block stays flipped.
                    item.direction.z = transform.localEulerAngles.z;
                    G.playerManager.ItemTurn(item.transform.position, item.direction);
                    // turning tells rushing enemies to overshoot along z instead of x.
                    G.playerManager.turning = !G.playerManager.turning;
                    G.playerManager.touchWall = true;
                    break;
                case ItemType.Score:
                    // Together with the 100 added for every pickup, a Score item is worth 700.
                    G.stageManager.Score += 600;
                    break;
                case ItemType.Heal:
                    G.stageManager.LifeAdd();
                    break;
                default:
                    // A Dash or DoubleJump pickup replaces any item held before.
                    G.playerManager.currentItem = item.itemType;
                    break;
            }
            Destroy(other.gameObject);

        }
        else if(other.GetComponent<Bullet>() != null)
        {
            G.playerManager.Die();
        }
    }

    private void OnCollisionEnter(Collision collision)
    {
        // Contacts within 0.01 seconds of the last handled one are ignored, the other contacts of
        // this collision too, so the player does not bounce twice off one landing.
        if (timer > Time.time)
            return;

        // Speed is cleared so each bounce starts from rest and always has the same height.
        rigid.velocity = Vector3.zero;

        float wallAngle = 45;
        float jumpPower = G.playerManager.jumpPower;
        for (int i = 0; i < collision.contactCount && timer <= Time.time; i++)
        {
            Vector3 direction = transform.position - collision.GetContact(i).point;
            timer = Time.time + 0.01f;

            // A contact normal within 45° of up or of down counts as floor or ceiling; anything
            // steeper is a wall.
            if (Vector3.Angle(collision.GetContact(i).normal, Vector3.up) < wallAngle || Vector3.Angle(collision.GetContact(i).normal, Vector3.up) > 180 - wallAngle)
            {
                // The bounce points away from the surface: up when the player is above the
                // contact, down when below.
                direction = direction.y > 0 ? Vector3.up : Vector3.down;
                rigid.velocity = Vector3.zero;

                if (collision.collider.GetComponent<Block>() != null)
                {
                    Block block = collision.collider.GetComponent<Block>();

                    switch (block.blockType)
                    {
                        case BlockType.Jump:
                            // With jumpPower 10, a Jump block gives an impulse of 15 and a Slow
                            // block about 6.67.
                            jumpPower *= 1.5f;
                            break;
                        case BlockType.Temp:
                            Destroy(collision.gameObject);
                            break;
                        case BlockType.Reverse:
                            // Gravity flips for every body, and the player and camera roll 180° so
                            // the view follows.
                            Physics.gravity *= -1;
                            Vector3 rotation = new Vector3(transform.localEulerAngles.x, transform.localEulerAngles.y, transform.localEulerAngles.z + 180);
                            G.playerManager.ItemTurn(block.transform.position, rotation);
                            break;
                        case BlockType.Straight:
                            G.playerManager.pm.transform.position = block.transform.position + block.transform.forward * 2;
                            G.playerManager.pm.StraightMove(block.transform.forward);
                            // Returns before the bounce impulse, so the straight run starts from
                            // rest two units in front of the block.
                            return;
                        case BlockType.Spike:
                            G.playerManager.Die();
                            break;
                        case BlockType.Slow:
                            jumpPower /= 1.5f;
                            break;
                        default:
                            break;
                    }
                }
                else if (collision.collider.GetComponent<Enemy>() != null)
                {
                    collision.collider.GetComponent<Enemy>().Die();
                }
                rigid.AddForce(direction * jumpPower, ForceMode.Impulse);
            }
            else if (collision.collider.GetComponent<Enemy>() != null)
            {
                G.playerManager.Die();
            }
            else
            {
                G.playerManager.touchWall = true;
            }
        }
    }
}
