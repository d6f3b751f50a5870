/*
 * Registers itself with PlayerManager and eases toward its target after each frame's movement.
 */
using UnityEngine;

public class CameraMovement : MonoBehaviour
{
    public float followSpeed;
    public Transform target;
    private void Start()
    {
        G.playerManager.cm = this;
    }

    private void LateUpdate()
    {
        // Lerps a followSpeed * deltaTime share of the remaining gap each frame, so the camera
        // lags more the farther away it is.
        transform.position = Vector3.Lerp(transform.position, target.position, followSpeed * Time.deltaTime);
    }

}
