/*
 * Flies forward at a constant speed and removes itself through GameManager on its first trigger
 * contact.
 */
using UnityEngine;

public class Bullet : MonoBehaviour
{
    Rigidbody rigid;
    public int damage;
    public int moveSpeed;
    private void Awake()
    {
        rigid = GetComponent<Rigidbody>();
    }

    private void Update()
    {
        // The velocity is set again every frame, so forces and collisions never change the
        // bullet's course.
        rigid.velocity = moveSpeed * transform.forward;
    }

    private void OnTriggerEnter(Collider other)
    {
        G.gameManager.DeleteBullet(this.gameObject);
    }
}
