/*
 * While a Player-tagged collider stays in this trigger, the player is sent back to startingPoint.
 * The controller and player object are disabled, moved, and re-enabled 0.2 seconds later.
 */
using UnityEngine;

public class OutOfBoundsTeleport : MonoBehaviour
{
    [SerializeField] private Transform startingPoint;
    private GameObject player;

    private void OnTriggerStay(Collider other)
    {
        if(other.gameObject.CompareTag("Player"))
        {
            // This is kept in a field so that ActivePlayer can re-enable the same object later.
            player = other.gameObject;
            Singleton<FirstPersonController>.Instance.IsActive = false;
            player.SetActive(false);
            player.transform.position = startingPoint.position;
            // The string must match the ActivePlayer method name exactly.
            Invoke("ActivePlayer", 0.2f);
        }
    }

    private void ActivePlayer()
    {
        player.SetActive(true);
        Singleton<FirstPersonController>.Instance.IsActive = true;
    }
}
