/*
 * Tethers the player to a central point while the plug is carried, moving the player back to
 * maxDistance whenever they go farther.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class CablesRange : MonoBehaviour
{
    public float maxDistance = 5f; // Maksymalna odległość od punktu centralnego
    public Transform centralPoint;
    public Plug plug;

    private PlayerInput player;

    void Start()
    {
        // Sprawdź, czy punkt centralny został przypisany
        if (centralPoint == null)
        {
            Debug.LogError("Central point not set. Please assign a central point in the inspector.");
            // Disabling the component stops Update, which would otherwise read the unset point
            // every frame.
            enabled = false;
            return;
        }
    }

    void Update()
    {
        if (!plug.IsCarried)
        {
            return;
        }

        if (player == null)
        {
            // The player is looked up only once, on the first frame the plug is carried.
            player = FindObjectOfType<PlayerInput>();
        }

        if (Vector3.Distance(player.transform.position, centralPoint.position) > maxDistance)
        {
            Vector3 direction = (centralPoint.position - player.transform.position).normalized;
            // Example: point at origin, maxDistance 5, player at (8,0,0): direction is (-1,0,0)
            // and the player is placed at (5,0,0).
            player.transform.position = centralPoint.position - direction * maxDistance;
        }
    }
}
