/*
 * When the player tagged "Player" comes within 1 unit, the goal adds one to that Player's goal
 * count and removes itself.
 */
using UnityEngine;

public class Goal : MonoBehaviour
{
    Transform player;

    private void Start()
    {
        player = GameObject.FindGameObjectWithTag("Player").transform;
    }

    private void Update()
    {
        if( (player.position - transform.position).magnitude < 1f)
        {
            player.GetComponent<Player> ().AddGoalReached ();
            Destroy(gameObject);
        }
    }
}
