/*
 * Moves the player through a CharacterController with walking, jumping, crouching and sprinting,
 * and loops footstep sounds. Update reads axes and keys, adjusts the shared moveForwardSpeed
 * through the crouch and sprint helpers, and starts or stops the footstep coroutine.
 * ProcessMovement then applies planar movement and the vertical velocity held in gravity through
 * one Move call. Nothing runs while IsActive is false.
 */
using System.Collections;
using Systems;
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
public class FirstPersonController : Singleton<FirstPersonController>, IInputAction
{
    [Header("Basic specification")]
    [SerializeField]
    private float moveForwardSpeed = 5f;
    [SerializeField]
    private float moveBackSpeed = 2.5f;
    public float MoveForwardSpeed => moveForwardSpeed;
    public float MoveBackSpeed => moveBackSpeed;
    [Header("Jump and Crouch specification")]
    [SerializeField]
    private float jumpHeight = 2f;
    [SerializeField]
    private float crouchHeight = 1f;
    [SerializeField]
    private float normalHeight = 2f;
    [SerializeField]
    private float jumpSpeed = 10f;
    [SerializeField]
    private float crouchSpeed = 2.5f;
    [Header("Sprint specification")]
    [SerializeField]
    private float sprintSpeed = 10f;
    [Header("Gravity and Falling specification")]
    [SerializeField]
    private float gravityMultiplier = 2f;
    [SerializeField]
    private float maxFallSpeed = 20f;
    public bool isJumping;
    public bool isCrouching;
    private bool isSprinting;
    // The inspector forward speed, restored after crouching or sprinting.
    private float walkSpeed;

    private CharacterController controller;
    /// <summary>
    /// Vertical velocity in units per second, not a constant: Jump sets it positive and
    /// ProcessMovement pulls it down each frame.
    /// </summary>
    private float gravity;
    private float VerticalInput;
    private float HorizontalInput;

    [HideInInspector]
    public FootstepsManager footstepsManager; 
    private bool isMoving = false;

    private float _footstepInterval = .5f;
    public bool canPlayFootstepsSound = true;

    private Coroutine footstepCoroutine;

    public bool IsActive { get; set; }

    void Start()
    {
        IsActive = true;
        controller = GetComponent<CharacterController>();
        // Stored negated after Start, so the MoveBackSpeed property returns the negative value.
        moveBackSpeed = -moveBackSpeed;
        walkSpeed = moveForwardSpeed;
        footstepsManager = GetComponent<FootstepsManager>();
    }

    void Update()
    {
        if (IsActive == false)
            return;

        VerticalInput = Input.GetAxis("Vertical");
        HorizontalInput = Input.GetAxis("Horizontal");

        if (Input.GetKeyDown(KeyCode.Space) && controller.isGrounded)
            Jump();

        if (Input.GetKeyDown(KeyCode.LeftControl) && controller.isGrounded)
            ToggleCrouch();

        if (Input.GetKey(KeyCode.LeftShift) && !isCrouching)
            StartSprint();
        else
            StopSprint();

        // Footsteps run only while some movement axis is non-zero and the controller is on the
        // ground, so idle or airborne frames stop the coroutine.
        isMoving = (VerticalInput != 0 || HorizontalInput != 0f) && controller.isGrounded;
        if (isMoving && footstepCoroutine == null)
        {
            footstepCoroutine = StartCoroutine(PlayFootstepSounds());
        } else if (!isMoving && footstepCoroutine != null)
        {
            StopCoroutine(footstepCoroutine);
            footstepCoroutine = null;
        }

        ProcessMovement();
    }

    private void ProcessMovement()
    {
        // On the ground a falling velocity is reset to Physics.gravity.y (-9.81 by default), so it
        // stops growing while standing, yet each frame still moves the controller slightly down,
        // which keeps isGrounded set.
        if (controller.isGrounded && gravity < 0)
            gravity = Physics.gravity.y; 

        gravity += Physics.gravity.y * Time.deltaTime;

        // Both axes use moveForwardSpeed, so strafing and backing up go as fast as forward
        // movement at the current walk, crouch or sprint speed.
        float vertical = Input.GetAxis("Vertical") * moveForwardSpeed * Time.deltaTime;
        float horizontal = Input.GetAxis("Horizontal") * moveForwardSpeed * Time.deltaTime;

        // Built in local space and turned to world space by the player's rotation before Move.
        Vector3 verticalMovement = new Vector3(horizontal, gravity * Time.deltaTime, vertical);

        controller.Move(transform.TransformDirection(verticalMovement));
    }
    private void Jump()
    {
        // Solves v = sqrt(2·h·|g|) for the take-off speed that reaches jumpHeight: with jumpHeight
        // 2 and gravity -9.81, gravity becomes about 6.26 upward.
        gravity = Mathf.Sqrt(jumpHeight * -2f * Physics.gravity.y);
        isJumping = true;
    }
    private void ToggleCrouch()
    {
        if (isCrouching)
        {
            StandUp();
        }
        else
        {
            Crouch();
        }
    }
    private void Crouch()
    {
        if (!isCrouching)
        {
            controller.height = crouchHeight;
            moveForwardSpeed = crouchSpeed;
            isCrouching = true;
        }
    }

    private void StandUp()
    {
        if (isCrouching)
        {
            controller.height = normalHeight;
            moveForwardSpeed = walkSpeed;
            isCrouching = false;
        }
    }

    private void StartSprint()
    {
        if (!isSprinting)
        {
            moveForwardSpeed = sprintSpeed;
            _footstepInterval = .35f;
            isSprinting = true;
        }
    }

    private void StopSprint()
    {
        if (isSprinting)
        {
            // Sprint cannot start while crouching, but a crouch can begin during a sprint, so the
            // restored speed follows the crouch state.
            moveForwardSpeed = isCrouching ? crouchSpeed : walkSpeed;
            _footstepInterval = .5f;
            isSprinting = false;
        }
    }

    IEnumerator PlayFootstepSounds()
    {
        while (true)
        {
            if (footstepsManager != null)
            {
                footstepsManager.MakeStepSound();
            }
            // The interval is read on every loop, so a sprint change takes effect after the
            // current wait: 0.5 s walking, 0.35 s sprinting.
            yield return new WaitForSeconds(_footstepInterval);
        }
    }
}
