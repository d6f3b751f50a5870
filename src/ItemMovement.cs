/*
 * Bobs a pickup vertically along a curve and spins it around the world up axis. moveTimer wraps to
 * 0 on reaching 1, so a cycle lasts 1 / moveSpeed seconds (0.5 gives two seconds); height scales
 * the curve's output.
 */
using UnityEngine;

public class ItemMovement : MonoBehaviour
{
    public float moveSpeed;
    public float height;
    public float rotateSpeed;

    float moveTimer;
    public AnimationCurve ac;

    float start_Y;
    private void Start()
    {
        start_Y = transform.position.y;
    }

    private void FixedUpdate()
    {
        moveTimer += Time.fixedDeltaTime * moveSpeed;
        if(moveTimer >= 1f)
        {
            moveTimer = 0;
        }

        Vector3 pos = transform.position;
        // The offset is measured from the height at Start, so the bobbing never drifts.
        pos.y = start_Y + ac.Evaluate(moveTimer) * height;
        transform.position = pos;
        transform.Rotate(Vector3.up, rotateSpeed * Time.fixedDeltaTime);
    }
}
