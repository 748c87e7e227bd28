using UnityEngine;

/// <summary>
/// The pool of birds; an inactive one is free to spawn.
/// </summary>
public class BirdController : MonoBehaviour
{
    public GameObject[] birds;
}
