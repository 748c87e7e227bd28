using UnityEngine;

/// <summary>
/// The pool of stem pieces that the flower lays as it grows.
/// </summary>
public class StemController : MonoBehaviour
{
    public GameObject[] stems;
}
