/*
 * Data on a pickup: its kind and, for turns, target Euler angles.
 */
using UnityEngine;

public enum ItemType {
    None,
    Dash,
    Turn, 
    DoubleJump,
    Score,
    Heal
}

public class Item : MonoBehaviour
{
    public ItemType itemType;
    public Vector3 direction;
}
