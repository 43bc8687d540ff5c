/*
 * Moves the object along one chosen world axis with the mouse wheel, by a fixed zoomingSpeed in
 * each frame the wheel turns. Movement stays within limits set around the starting coordinate, and
 * the object snaps back to its start while the right mouse button is held. Awake records the start
 * position and the limits. The tracked _axisPosition, not the transform, decides when a limit is
 * reached. Wheel forward moves toward smaller coordinates and wheel back toward larger ones.
 */
using UnityEngine;

public class Zoom : MonoBehaviour
{
    [SerializeField]
    [Min(0)] 
    private float zoomingSpeed = 5f;

    [SerializeField]
    private RotationAxis zoomingAxis = RotationAxis.Z;
    
    [Header("Limits")]
    [SerializeField]
    private float maxZoomIn;
    
    [SerializeField]
    private float maxZoomOut;

    private Vector3 _initialPosition;
    private float _initialAxisPosition;
    private float _axisPosition;
    private float _maxZoomInPosition;
    private float _maxZoomOutPosition;

    private void Awake()
    {
        _initialPosition = transform.position;
        
        switch (zoomingAxis)
        {
            case RotationAxis.X:
                _axisPosition = transform.position.x;
                break;
            case RotationAxis.Y:
                _axisPosition = transform.position.y;
                break;
            case RotationAxis.Z:
                _axisPosition = transform.position.z;
                break;
            default:
                _axisPosition = transform.position.z;
                break;
        }

        _initialAxisPosition = _axisPosition;
        // Limits are offsets from the start: z 10 with maxZoomIn 20 and maxZoomOut 5 gives a range
        // of -10 to 15.
        _maxZoomInPosition = _axisPosition - maxZoomIn;
        _maxZoomOutPosition = _axisPosition + maxZoomOut;
    }

    private void Update()
    {
        ProcessMouseZoom();
        
        // Checked after zooming, so holding the right button overrides any scroll in the same
        // frame.
        if (Input.GetMouseButton(1))
        {
            transform.position = _initialPosition;
            _axisPosition = _initialAxisPosition;
        }
    }

    private void ProcessMouseZoom()
    {
        if (Input.GetAxis("Mouse ScrollWheel") > 0f)
        {
            // The limit is tested before the step, so the last step can pass it: start 10, speed 5
            // and an in-limit of -2 go 10, 5, 0, -5.
            if (_axisPosition > _maxZoomInPosition)
            {
                var position = CalculatePosition(-zoomingSpeed);
                transform.position = position;
                _axisPosition -= zoomingSpeed;
            }
        } else if (Input.GetAxis("Mouse ScrollWheel") < 0f)
        {
            if (_axisPosition < _maxZoomOutPosition)
            {
                var position = CalculatePosition(zoomingSpeed);
                transform.position = position;
                _axisPosition += zoomingSpeed;
            }
        }
    }

    private Vector3 CalculatePosition(float value)
    {
        var currentPosition = transform.position;
        Vector3 position;

        switch (zoomingAxis)
        {
            case RotationAxis.X:
                position = new Vector3(currentPosition.x + value, currentPosition.y, currentPosition.z);
                break;
            case RotationAxis.Y:
                position = new Vector3(currentPosition.x, currentPosition.y + value, currentPosition.z);
                break;
            case RotationAxis.Z:
                position = new Vector3(currentPosition.x, currentPosition.y, currentPosition.z + value);
                break;
            default:
                position = new Vector3(currentPosition.x + value, currentPosition.y, currentPosition.z);
                break;
        }

        return position;
    }
}
