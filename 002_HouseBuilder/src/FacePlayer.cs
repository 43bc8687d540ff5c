/*
 * Each frame turns this object about the vertical axis toward the player, with the height
 * difference removed, easing at five times the frame time.
 */
using UnityEngine;

public class FacePlayer : MonoBehaviour
{
    public Transform player;

    private void Update()
    {
        if(player != null)
        {
            Vector3 directionToPlayer = player.position - transform.position; 
            directionToPlayer.y = 0;

            Quaternion rotateTowardsPlayer = Quaternion.LookRotation(directionToPlayer);

            transform.rotation = Quaternion.Slerp(transform.rotation, rotateTowardsPlayer, Time.deltaTime * 5);
        }
    }
}
