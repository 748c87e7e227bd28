/*
 * Marks a potted plant with an alive flag that starts true.
 */
using UnityEngine;

public class PottedPlantBehavior : MonoBehaviour
{
    public bool alive = true;
}
