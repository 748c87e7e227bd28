using UnityEngine;

public class EnemyMovement : MonoBehaviour
{
    public float speed = 5f;
    public float screenEdge = 12f;
    public bool alive = true;
    public bool moving = true;

    void OnEnable()
    {
        // Taken from the pool: it faces left, as placed, until the spawn code turns it.
        transform.rotation = Quaternion.identity;
        moving = true;
    }

    void Update()
    {
        if(moving){
            transform.Translate(Vector3.left * speed * Time.deltaTime);
            if(transform.position.x < -screenEdge || transform.position.x > screenEdge){
                gameObject.SetActive(false);
            }
        }
    }
}
