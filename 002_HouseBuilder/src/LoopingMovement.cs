/*
 * Moves the object in a straight line from startPoint to endPoint over duration seconds, then
 * snaps back and repeats.
 */
using UnityEngine;

public class LoopingMovement : MonoBehaviour
{
    public Vector3 startPoint;
    public Vector3 endPoint;

    public float duration = 5f;

    private float timeElapsed = 0f;

    private void Start()
    {
        transform.position = startPoint;
    }

    private void Update()
    {
        timeElapsed += Time.deltaTime;

        // The reset frame skips the lerp, so the factor stays below 1; with a duration of 5, the
        // object is halfway at 2.5 s.
        if(timeElapsed >= duration)
        {
            timeElapsed = 0;
            transform.position = startPoint;
            return;
        }

        float factor = timeElapsed / duration;
        transform.position = Vector3.Lerp(startPoint, endPoint, factor);
    }

    public void SetMovementParameters(Vector3 newStartPoint, Vector3 newEndPoint, float newDuration)
    {
        startPoint = newStartPoint;
        endPoint = newEndPoint;
        duration = newDuration;

        timeElapsed = 0f;
        transform.position = startPoint;

        // Restarts the loop and activates the object, so this can be called on a hidden mover.
        gameObject.SetActive(true);
    }
}
