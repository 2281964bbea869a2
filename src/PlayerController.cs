/*
 * First-person controller driven by the new Input System. Each frame, Update runs HandleLook to
 * apply pitch and yaw and to place the camera eyeHeight above the body. Then, unless the intro or
 * an open UI panel blocks it, Update refreshes the interaction tooltip and, when not seated, moves
 * and crouches the CharacterController. Jump, crouch, interact and notebook are handled by input
 * callbacks that are subscribed in OnEnable and removed in OnDisable. Sitting disables the
 * controller, moves the body to a seat and clamps yaw around a base angle; StandUp moves the body
 * back to the saved position.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using DG.Tweening;

[RequireComponent(typeof(CharacterController))]
public class PlayerController : MonoBehaviour
{
    [Header("Movement")]
    [SerializeField] private float walkSpeed = 3f;
    [SerializeField] private float sprintSpeed = 5.5f;
    [SerializeField] private float crouchSpeed = 1.5f;

    [Header("Jump & Gravity")]
    [SerializeField] private float jumpForce = 5f;
    [SerializeField] private float gravity = -15f;

    [Header("Crouch")]
    [SerializeField] private float standHeight = 2f;
    [SerializeField] private float crouchHeight = 1.2f;
    [SerializeField] private float crouchTransitionSpeed = 8f;
    [SerializeField] private float standingEyeHeight = 1.6f;
    [SerializeField] private float crouchingEyeHeight = 0.8f;

    [Header("Mouse Look")]
    [SerializeField] private Camera playerCamera;
    [SerializeField] private float lookSensitivity = 0.15f;
    [SerializeField] private float maxLookAngle = 80f;

    /// <summary>
    /// Degrees either side of seatedBaseYaw that the view may turn while seated.
    /// </summary>
    [SerializeField] private float maxSeatedYawAngle = 60f;

    /// <summary>
    /// Added to the seat's forward yaw to form seatedBaseYaw; a seat facing +Z (yaw 0) with the
    /// default 90 gives a base of 90.
    /// </summary>
    [SerializeField] private float seatedYawOffset = 90f;

    [Header("Interaction")]
    [SerializeField] private float interactRange = 5f;
    /// <summary>
    /// ~0 sets every bit, so raycasts test all layers.
    /// </summary>
    [SerializeField] private LayerMask interactMask = ~0;

    [Header("UI")]
    [SerializeField] private TMPro.TextMeshProUGUI tooltipText;

    [Header("Input")]
    [SerializeField] private InputActionAsset inputActions;

    private CharacterController controller;
    private InputAction moveAction, lookAction, jumpAction, crouchAction, sprintAction, interactAction, notebookAction;

    /// <summary>
    /// Only the y component is ever written; horizontal motion is applied separately in
    /// HandleMovement.
    /// </summary>
    private Vector3 velocity;
    private float cameraPitch;
    private float cameraYaw;
    /// <summary>
    /// Camera offset above the transform; tweened to 0 when seated so the camera sits exactly at
    /// the seat point.
    /// </summary>
    private float eyeHeight;
    private float targetHeight;
    private bool isCrouching;
    private Vector3 savedPosition;
    private float seatedBaseYaw;

    /// <summary>
    /// Static, so other classes can read it without a reference; Awake resets it because a static
    /// value outlives this object.
    /// </summary>
    public static bool IsSeated { get; private set; }
    public bool IsIntroControllingCamera { get; private set; }

    private void Awake()
    {
        IsSeated = false;

        controller = GetComponent<CharacterController>();

        // Actions are cached in Awake because OnEnable, which runs right after Awake, subscribes
        // to them.
        var actionMap = inputActions.FindActionMap("Player");
        moveAction = actionMap.FindAction("Move");
        lookAction = actionMap.FindAction("Look");
        jumpAction = actionMap.FindAction("Jump");
        crouchAction = actionMap.FindAction("Crouch");
        sprintAction = actionMap.FindAction("Sprint");
        interactAction = actionMap.FindAction("Interact");
        notebookAction = actionMap.FindAction("Notebook");
    }

    private void Start()
    {
        targetHeight = standHeight;
        controller.height = standHeight;
        // If SitDownInstant already ran before Start, its eye height of 0 is kept.
        if (!IsSeated) eyeHeight = standingEyeHeight;

        cameraYaw = transform.eulerAngles.y;
        cameraPitch = playerCamera.transform.eulerAngles.x;
        // eulerAngles reports 0 to 360; converting to a signed angle lets the pitch clamp work, so
        // 350 becomes -10.
        if (cameraPitch > 180f) cameraPitch -= 360f;
    }

    private void OnEnable()
    {
        inputActions.FindActionMap("Player").Enable();
        crouchAction.performed += OnCrouchPerformed;
        jumpAction.performed   += OnJumpPerformed;
        interactAction.performed  += OnInteractPerformed;
        notebookAction.performed  += OnNotebookPerformed;
    }

    private void OnDisable()
    {
        crouchAction.performed -= OnCrouchPerformed;
        jumpAction.performed   -= OnJumpPerformed;
        interactAction.performed  -= OnInteractPerformed;
        notebookAction.performed  -= OnNotebookPerformed;
        inputActions.FindActionMap("Player").Disable();
    }

    private void Update()
    {
        HandleLook();

        // HandleLook already ran above, so the camera is still positioned while the intro
        // suppresses everything else.
        if (IntroController.IsIntroActive && !IntroController.AllowLookAndInteract)
        {
            HandleTooltip();
            return;
        }

        bool uiBlocking = PauseMenuManager.IsPaused || DialogueManager.IsDialogueActive
            || NotebookPanelUI.IsNotebookOpen;

        if (uiBlocking)
        {
            UpdateTooltip("");
            return;
        }

        HandleTooltip();

        // While seated the controller is disabled, so movement and crouch are skipped.
        if (!IsSeated)
        {
            HandleMovement();
            HandleCrouch();
        }
    }

    private void HandleLook()
    {
        bool uiBlocking = PauseMenuManager.IsPaused || DialogueManager.IsDialogueActive
            || NotebookPanelUI.IsNotebookOpen;

        // Auto-lock cursor when gameplay resumes after UI closes
        if (Cursor.lockState != CursorLockMode.Locked)
        {
            // Clicking re-locks the cursor only when no UI blocks; look input is ignored in any
            // frame where the cursor is unlocked.
            if (!uiBlocking && Mouse.current != null && Mouse.current.leftButton.wasPressedThisFrame)
            {
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible   = false;
            }
        }
        else if (!IntroController.IsIntroActive || IntroController.AllowLookAndInteract)
        {
            if (!IsIntroControllingCamera)
            {
                Vector2 lookDelta = lookAction.ReadValue<Vector2>() * lookSensitivity;

                // Subtracting makes mouse-up lower the pitch, which looks upward in Unity's Euler
                // convention.
                cameraPitch -= lookDelta.y;
                cameraPitch = Mathf.Clamp(cameraPitch, -maxLookAngle, maxLookAngle);
                cameraYaw += lookDelta.x;

                if (IsSeated)
                {
                    // DeltaAngle handles wraparound: with base 350 and yaw 60 the delta is 70,
                    // clamped to 60, giving yaw 410, which is equivalent to 50.
                    float deltaYaw = Mathf.DeltaAngle(seatedBaseYaw, cameraYaw);
                    deltaYaw = Mathf.Clamp(deltaYaw, -maxSeatedYawAngle, maxSeatedYawAngle);
                    cameraYaw = seatedBaseYaw + deltaYaw;
                }
            }
        }

        // Only yaw turns the body; pitch is applied to the camera alone, so the movement
        // directions stay horizontal.
        transform.localEulerAngles = new Vector3(0f, cameraYaw, 0f);

        var cam = playerCamera.transform;
        // Runs every frame, even when seated or blocked, so tweens of position and eyeHeight show
        // up in the camera.
        cam.position = transform.position + new Vector3(0f, eyeHeight, 0f);

        cam.rotation = Quaternion.Euler(cameraPitch, cameraYaw, 0f);
    }

    private void HandleMovement()
    {
        if (controller.isGrounded && velocity.y < 0f)
            velocity.y = -2f;

        Vector2 input = moveAction.ReadValue<Vector2>();
        Vector3 forward = Quaternion.Euler(0f, cameraYaw, 0f) * Vector3.forward;
        Vector3 right = Quaternion.Euler(0f, cameraYaw, 0f) * Vector3.right;
        Vector3 move = right * input.x + forward * input.y;

        // Crouch disables sprinting
        float speed = isCrouching ? crouchSpeed : (sprintAction.IsPressed() ? sprintSpeed : walkSpeed);
        // Horizontal and vertical motion are applied by two separate Move calls.
        controller.Move(move * (speed * Time.deltaTime));

        velocity.y += gravity * Time.deltaTime;
        controller.Move(velocity * Time.deltaTime);
    }

    private void OnJumpPerformed(InputAction.CallbackContext ctx)
    {
        if (PauseMenuManager.IsPaused) return;

        // Jump while seated acts as the stand-up input.
        if (IsSeated)
        {
            StandUp();
            return;
        }

        if (!controller.isGrounded || isCrouching) return;

        velocity.y = jumpForce;
    }

    private void OnCrouchPerformed(InputAction.CallbackContext ctx)
    {
        if (PauseMenuManager.IsPaused || IsSeated) return;

        // Check headroom before standing up
        if (isCrouching)
        {
            float neededClearance = standHeight - crouchHeight;
            // With the default heights the ray reaches 2 - 1.2 + 0.1 = 0.9 above the pivot; it
            // uses no layer mask, so any collider blocks standing.
            if (Physics.Raycast(transform.position, Vector3.up, neededClearance + 0.1f))
                return; // Blocked above
        }

        // Only the target changes here; HandleCrouch animates toward it over the next frames.
        isCrouching = !isCrouching;
        targetHeight = isCrouching ? crouchHeight : standHeight;
    }

    private void HandleCrouch()
    {
        float targetEye = isCrouching ? crouchingEyeHeight : standingEyeHeight;
        // At 8 units per second, the eye goes from 1.6 to 0.8 in 0.1 s.
        eyeHeight = Mathf.MoveTowards(eyeHeight, targetEye, crouchTransitionSpeed * Time.deltaTime);

        if (Mathf.Approximately(controller.height, targetHeight))
            return;

        float prevHeight = controller.height;
        controller.height = Mathf.MoveTowards(controller.height, targetHeight, crouchTransitionSpeed * Time.deltaTime);

        // Shift center so feet stay grounded
        float heightDelta = controller.height - prevHeight;
        // Moving by half the change keeps the bottom in place: shrinking by 0.1 lowers the
        // transform by 0.05.
        transform.position += new Vector3(0f, heightDelta * 0.5f, 0f);
    }

    public void SitDown(Transform seatCameraPosition)
    {
        // Repeated calls while already seated are ignored, so savedPosition keeps the spot from
        // before sitting.
        if (IsSeated) return;

        savedPosition = transform.position;
        seatedBaseYaw = GetYaw(seatCameraPosition.forward) + seatedYawOffset;

        IsSeated = true;
        // The controller is disabled so it does not collide with or override the scripted move to
        // the seat.
        controller.enabled = false;

        transform.DOMove(seatCameraPosition.position, 1f);
        // Over the same 1 s as the move, the eye height tweens to 0, so the camera ends on the
        // seat transform.
        DOTween.To(() => eyeHeight, x => eyeHeight = x, 0f, 1f);
    }

    public void SitDownInstant(Transform seatCameraPosition)
    {
        if (IsSeated) return;

        savedPosition = transform.position;
        seatedBaseYaw = GetYaw(seatCameraPosition.forward) + seatedYawOffset;

        IsSeated = true;
        controller.enabled = false;

        transform.position = seatCameraPosition.position;
        eyeHeight = 0f;
    }

    public bool CanStandUp()
    {
        if (!CanInteract()) return false;

        if (IntroController.IsIntroActive)
            return false;
        if (!IsSeated)
            return false;
        // GameFlowManager is optional; when it exists, standing is refused during the Driving
        // phase.
        if (GameFlowManager.Instance != null
            && GameFlowManager.Instance.CurrentPhase == GameFlowManager.GamePhase.Driving)
            return false;

        return true;
    }

    public void StandUp()
    {
        if (!CanStandUp()) return;

        IsSeated = false;

        // The body and eye height tween back over 1 s, while the controller height resets at once
        // below.
        transform.DOMove(savedPosition, 1f);
        DOTween.To(() => eyeHeight, x => eyeHeight = x, standingEyeHeight, 1f);

        controller.enabled = true;
        isCrouching = false;
        targetHeight = standHeight;
        controller.height = standHeight;
    }

    private void HandleTooltip()
    {
        // Without a mouse, the ray goes through the screen centre.
        Vector2 screenPos = Mouse.current != null
            ? Mouse.current.position.ReadValue()
            : new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);

        // Dividing by the screen size gives viewport coordinates from 0 to 1; on a 1920x1080
        // screen, the point (960, 540) maps to (0.5, 0.5).
        var ray = playerCamera.ViewportPointToRay(
            new Vector3(screenPos.x / Screen.width, screenPos.y / Screen.height, 0f));

        if (Physics.Raycast(ray, out RaycastHit hit, interactRange, interactMask))
        {
            // GetComponentInParent also finds an interactable on the hit collider's own object or
            // on one of its parents.
            var interactable = hit.collider.GetComponentInParent<IInteractable>();
            if (interactable != null)
            {
                UpdateTooltip(interactable.Prompt);
                return;
            }
        }

        UpdateTooltip("");
    }

    private void UpdateTooltip(string text)
    {
        // The tooltip label is optional; without one, prompts are silently dropped.
        if (tooltipText != null)
            tooltipText.text = text;
    }

    /// <summary>
    /// Also used by CanStandUp, so standing is refused whenever interaction is.
    /// </summary>
    public bool CanInteract()
    {
        if (IntroController.IsIntroActive && !IntroController.AllowLookAndInteract)
            return false;

        if (PauseMenuManager.IsPaused || DialogueManager.IsDialogueActive ||
            NotebookPanelUI.IsNotebookOpen)
            return false;

        return true;
    }

    private void OnInteractPerformed(InputAction.CallbackContext ctx)
    {
        if (!CanInteract()) return;

        Vector2 screenPos = Mouse.current != null
            ? Mouse.current.position.ReadValue()
            : new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);

        var ray = playerCamera.ViewportPointToRay(
            new Vector3(screenPos.x / Screen.width, screenPos.y / Screen.height, 0f));

        // Uses the same ray and mask as HandleTooltip, so a click acts on whatever the prompt
        // showed.
        if (!Physics.Raycast(ray, out RaycastHit hit, interactRange, interactMask))
            return;

        var interactable = hit.collider.GetComponentInParent<IInteractable>();
        if (interactable != null)
            interactable.Interact();
    }

    private void OnNotebookPerformed(InputAction.CallbackContext ctx)
    {
        // Only pause and the intro gate the notebook; an active dialogue does not block it.
        if (IntroController.IsIntroActive && !IntroController.AllowOnlyNotebook)
            return;

        if (PauseMenuManager.IsPaused || NotebookPanelUI.Instance == null) return;

        if (NotebookPanelUI.IsNotebookOpen)
            NotebookPanelUI.Instance.Close();
        else
            NotebookPanelUI.Instance.Open();
    }

    private static float GetYaw(Vector3 worldDir)
    {
        // Dropping y flattens the direction; Atan2(x, z) gives 0 for +Z and 90 for +X, matching
        // Unity's yaw.
        worldDir.y = 0f;
        return Mathf.Atan2(worldDir.x, worldDir.z) * Mathf.Rad2Deg;
    }
}
