/*
 * Mouse-look for a first-person view. Each frame while IsActive, the mouse axes scaled by
 * mouseSensitivity add up into a yaw that turns this object and a pitch that turns cameraPivot.
 * The pitch is clamped to ±cameraAngleLimit, and the cursor is locked on Start.
 */
using Systems;
using UnityEngine;

public class CameraMovement : Singleton<CameraMovement>, IInputAction
{
    [Header("References")]
    public GameObject cameraPivot;

    [Space]
    [Header("Specification")]
    [Range(0f, 360f), SerializeField]
    private float cameraAngleLimit = 90f;
    public float mouseSensitivity = 10f;

    public bool IsActive { get; set; }
    public float MiddlePoint => cameraPivot.transform.localPosition.y;

    private float _rotationY;
    private float _rotationX;
    private float _mouseMovementX;
    private float _mouseMovementY;

    void Start()
    {
        IsActive = true;
        Cursor.lockState = CursorLockMode.Locked;
    }

    private void Update()
    {
        if(IsActive == false)
            return;

        MoveCamera();
    }

    private void MoveCamera()
    {
        _mouseMovementX = Input.GetAxis("Mouse X") * mouseSensitivity;
        _mouseMovementY = Input.GetAxis("Mouse Y") * mouseSensitivity;

        // Subtracting makes upward mouse motion pitch the pivot up; e.g. a Mouse Y of 0.5 at
        // sensitivity 10 lowers _rotationY by 5 degrees, and with the default limit of 90 it stops
        // at -90.
        _rotationY -= _mouseMovementY;
        _rotationX += _mouseMovementX;
        _rotationY = Mathf.Clamp(_rotationY, -cameraAngleLimit, cameraAngleLimit);

        cameraPivot.transform.localRotation = Quaternion.Euler(Vector3.right * _rotationY);
        transform.localRotation = Quaternion.Euler(Vector3.up * _rotationX);
    }
}
