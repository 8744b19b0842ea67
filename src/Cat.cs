/*
 * Drives the player cat as a 2D physics body. Input messages set a horizontal impact and start
 * jumps, and FixedUpdate applies that velocity, stops it against walls, bends it along slopes,
 * drains or restores warmth and replays buffered jumps. Ground contact comes from three short
 * downward rays under the paws plus a coyote window, and a jump ends only when grounded and either
 * no longer rising or past maxJumpCoveredDistance of rise. Warmth reaching zero, or an outside
 * Restart, moves the cat to the checkpoint matching checkpointID, which SaveManager provides at
 * Start and saves again whenever it changes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.InputSystem;

[RequireComponent(typeof(Rigidbody2D))]
public class Cat : MonoBehaviour
{
    /// <summary>
    /// Speed as configured, captured in Awake so SlowRoutine can restore it after slowSpeed.
    /// </summary>
    private float initSpeed;

    /// <summary>
    /// Depth of the box probed ahead of the facing side to detect a wall.
    /// </summary>
    [SerializeField] private float wallHitDistance = 0.6f;
    [SerializeField] private float speed = 1f;
    [SerializeField] private float slowSpeed = 0.1f;
    [SerializeField] private float slowTime = 1f;
    [SerializeField] private float jumpForce = 15f;
    [SerializeField] private float coyotTime = 0.2f;
    [SerializeField] private float jumpBufferTime = 0.2f;
    [SerializeField] private float groundCheckRadius = 0.1f;

    /// <summary>
    /// Kept within 0 to 1 by the WarmthLevel setter; Restart and DrinkCoffee write 1 straight to
    /// the field.
    /// </summary>
    private float warmthLevel = 1f;
    [SerializeField] private float warmthDecrease = 0.003f;
    [SerializeField] private float warmthIncrease = 0.003f;

    private int checkpointID;

    [SerializeField] private Transform backPaw;
    [SerializeField] private Transform frontPaw;
    [SerializeField] private LayerMask groundLayer;
    [SerializeField] private Image warmFillArea;
    [SerializeField] private Color coldColor;
    [SerializeField] private Color warmColor;
    [SerializeField] private Slider warmthBar;
    
    public bool isWarming;

    /// <summary>
    /// Horizontal velocity requested by input: the axis value times speed, signed by direction.
    /// </summary>
    private float impact;
    private Rigidbody2D rb;
    private bool _isGrounded;
    private float lastUnGrounded;
    private float jumpStartTime;
    private bool jumpBuffered;
    private Animator animator;
    private bool _isJumping;
    /// <summary>
    /// Vertical rise since takeoff; compared with maxJumpCoveredDistance so the paw rays still
    /// touching just after takeoff do not end the jump.
    /// </summary>
    private float jumpCoveredDistance;
    private Vector2 lastJumpPos = Vector2.zero;
    [SerializeField] private float maxJumpCoveredDistance = 0.2f;
    [SerializeField] private BoxCollider2D physicalCollider;

    [SerializeField] private bool DEBUG_jump;
    [SerializeField] private float DEBUG_impact;

    public float WarmthLevel
    {
        get { return warmthLevel; }
        set
        {
            // Clamps out-of-range values: -0.2 stores 0 and 1.3 stores 1.
            if (value >= 0 && value <= 1)
            { warmthLevel = value; }
            else if (value < 0)
            { warmthLevel = 0; }
            else if (value > 1)
            { warmthLevel = 1; }
        }
    }

    public int CheckpointID
    {
        get { return checkpointID; }
        set
        {
            // Only a change triggers a save, so re-entering the same checkpoint does not save
            // again.
            if (checkpointID == value)
            {
                return;
            }
            checkpointID = value;
            SaveManager.instance.SaveOnCheckpoint(checkpointID);
        }
    }

    private bool IsGrounded
    {
        get
        {
            // Any one of the back paw, front paw or their midpoint finding groundLayer within
            // groundCheckRadius counts as grounded.
            if (
                Physics2D.Raycast(backPaw.position, Vector2.down, groundCheckRadius, groundLayer) ||
                Physics2D.Raycast(frontPaw.position, Vector2.down, groundCheckRadius, groundLayer) ||
                Physics2D.Raycast((frontPaw.position + backPaw.position) / 2, Vector2.down, groundCheckRadius, groundLayer)
                )
            {
                _isGrounded = true;
                return true;
            }
            else
            {
                // lastUnGrounded is stamped only on the first ungrounded read, so the coyote
                // window starts when contact was lost; not after a jump, which leaves it in the past.
                if (_isGrounded)
                {
                    if (!_isJumping)
                    { lastUnGrounded = Time.time; }
                    _isGrounded = false;
                }

                // Example: with coyotTime 0.2 and contact lost at 5.0 s, reads until 5.2 s still
                // report grounded. Reading this property updates _isGrounded and lastUnGrounded,
                // so every read takes part in the timing.
                if (Time.time - lastUnGrounded < coyotTime)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
    }

    private bool IsJumping
    {
        get
        {
            if (IsGrounded)
            {
                // While still rising right after takeoff the rays may hit, so the distance check
                // keeps the jump alive until the cat falls or has risen far enough.
                if (rb.linearVelocityY <= 0 || jumpCoveredDistance >= maxJumpCoveredDistance)
                {
                    _isJumping = false;
                }
            }

            return _isJumping;
        }

        set
        {
            _isJumping = value;
            // Setting true resets the rise counter and takes the current position as its
            // reference.
            if (value)
            {
                jumpCoveredDistance = 0;
                lastJumpPos = transform.position;
            }
        }
    }

    /// <summary>
    /// Refills warmth and moves to the saved checkpoint; velocity is left as it is.
    /// </summary>
    public void Restart()
    {
        warmthLevel = 1;
        GoToCheckpoint();
    }

    public void DrinkCoffee()
    {
        warmthLevel = 1;
    }

    public void temporalSlowdown()
    {
        StartCoroutine(SlowRoutine());
    }

    /// <summary>
    /// Swaps speed for slowSpeed for slowTime seconds and rescales an active impact so held input
    /// follows the change without a new OnMove; overlapping calls each restore initSpeed when they
    /// finish.
    /// </summary>
    private System.Collections.IEnumerator SlowRoutine()
    {
        speed = slowSpeed;
        if (impact != 0)
        { impact = speed * Mathf.Sign(impact); }
        yield return new WaitForSeconds(slowTime);
        speed = initSpeed;
        if (impact != 0)
        { impact = speed * Mathf.Sign(impact); }
    }

    private void GoToCheckpoint()
    {
        // If no checkpoint matches, the position is unchanged; if several share the ID, the last
        // one found wins.
        Checkpoint[] checkpoints = FindObjectsByType<Checkpoint>(FindObjectsSortMode.None);

        foreach (Checkpoint checkpoint in checkpoints)
        {
            if (checkpointID == checkpoint.ID)
            {
                transform.position = checkpoint.transform.position;
            }
        }
    }

    // Input handling
    void OnMove(InputValue value)
    {
        // Direction is kept in localScale.x, which FixedUpdate reads as facing; zero input leaves
        // the scale as it was.
        impact = value.Get<float>() * speed;

        if (impact < 0)
            transform.localScale = new Vector3(-1, 1, 1);
        else if (impact > 0)
            transform.localScale = new Vector3(1, 1, 1);

        animator.SetBool("walking", (impact != 0));
    }

    private void OnJump()
    {
        // A press in the air is remembered so FixedUpdate can replay it if the cat lands within
        // jumpBufferTime of the press.
        if (!IsGrounded)
        {
            jumpBuffered = true;
            jumpStartTime = Time.time;
            return;
        }

        jumpBuffered = false;
        // Pushes lastUnGrounded into the past, and IsGrounded does not stamp it while jumping, so
        // the coyote window cannot allow a second jump.
        lastUnGrounded = -coyotTime;

        animator.SetBool("jumping", true);

        // Vertical velocity is cleared first so the impulse gives the same height whether the body
        // was falling or rising.
        rb.linearVelocityY = 0;
        rb.AddForce(transform.up * jumpForce, ForceMode2D.Impulse);

        IsJumping = true;
    }

    
    private void Awake()
    {
        rb = GetComponent<Rigidbody2D>();

        // Awake runs before any slowdown coroutine can change speed, so this is the configured
        // value.
        initSpeed = speed;
    }

    private void Start()
    {
        // Loaded before Restart so the first placement uses the saved checkpoint; the field is
        // written directly, which skips the save in the CheckpointID setter.
        checkpointID = SaveManager.instance.GetCheckpoint();

        animator = GetComponentInChildren<Animator>();

        Restart();

        // The camera is placed only after the cat has been moved to its checkpoint.
        FindAnyObjectByType<CameraController>()?.Init();
    }

    private void FixedUpdate()
    {
        DEBUG_jump = IsJumping;
        DEBUG_impact = impact;
        // Movement handling
        if (impact == 0 && rb.linearVelocity.magnitude <= 0.01)
        {
            // With no input and almost no motion, horizontal drift is cleared and the slope
            // handling is skipped.
            rb.linearVelocityX = 0;
        }
        else
        {
            int facing = transform.localScale.x > 0 ? 1 : -1;
            
            // The box is wallHitDistance deep on the facing side and 0.2 shorter than the physics
            // collider; velocity is zeroed only when input pushes toward that side, so moving away
            // from a wall still works.
            if (Physics2D.OverlapBox(transform.position + wallHitDistance / 2 * facing * Vector3.right, new Vector2(wallHitDistance, physicalCollider.bounds.size.y - 0.2f), 0, groundLayer) != null && impact * facing > 0)
            {
                rb.linearVelocityX = 0;
            }
            else
            {
                rb.linearVelocityX = impact;
            }

            RaycastHit2D backPawHit = Physics2D.Raycast(backPaw.position, Vector2.down, 100, groundLayer);
            RaycastHit2D frontPawHit = Physics2D.Raycast(frontPaw.position, Vector2.down, 100, groundLayer);

            // A ray that misses gives Infinity, which then fails the slope checks below.
            float distbackPaw = backPawHit.collider != null ? backPawHit.distance : Mathf.Infinity;
            float distfrontPaw = frontPawHit.collider != null ? frontPawHit.distance : Mathf.Infinity;
            RaycastHit2D middlePawHit = Physics2D.Raycast((frontPaw.position + backPaw.position) / 2, Vector2.down, 100, groundLayer);
            // True when the midpoint ray lands at the mean of the two paw distances within 0.01,
            // so the ground under the paws is a straight incline rather than a step or gap.
            bool isMiddleGrounded = Mathf.Abs((middlePawHit.collider != null ? middlePawHit.distance : Mathf.Infinity) - ((distfrontPaw + distbackPaw) / 2)) < 0.01f;
            // Positive slope means ground rises ahead. Example: back 0.5, front 0.2, paws 0.6
            // apart facing right gives 0.3/0.6 = 0.5.
            float dif = (distbackPaw - distfrontPaw) * facing;
            float dist = Mathf.Abs(backPaw.position.x - frontPaw.position.x);
            float slopeValue = dif / dist;

			// Slope following applies only near the ground, with a height difference between 0.2
			// and 1, a grade above 0.4, no jump in progress and straight ground under the paws.
			if (Mathf.Min(distbackPaw, distfrontPaw) < groundCheckRadius + 0.2f &&
                Mathf.Abs(dif) > 0.2f && 
                Mathf.Abs(dif) < 1 && Mathf.Abs(slopeValue) > 0.4f && 
                !IsJumping && isMiddleGrounded)
            {
                if (Mathf.Abs(rb.linearVelocityX) > 0.01f)
                {
                    // Vertical speed follows the grade: moving right at 1 on a slope of 0.5 gives
                    // 0.5 upward.
                    rb.linearVelocityY = rb.linearVelocityX * slopeValue;
                    
                    // Prevent going up
                    if (rb.linearVelocityY > 0)
                    {
                        // Upward motion is kept only if a ray from the front paw, one step of
                        // speed long, hits ground ahead; otherwise vertical speed is cleared.
                        if (Physics2D.Raycast(frontPaw.position, transform.right * facing, speed * Time.fixedDeltaTime, groundLayer).collider == null)
                        {
                            rb.linearVelocityY = 0;
                        }
                    }

                    // Rescales to speed so moving along a slope is no faster than on flat ground.
                    rb.linearVelocity = speed * rb.linearVelocity.normalized;
                }
                else
                {
                    // Standing still on a slope clears vertical speed.
                    rb.linearVelocityY = 0;
                }
            }
        }


        if (IsJumping)
        {
            // Adds only the vertical change, so the counter measures rise and goes down while
            // falling.
            jumpCoveredDistance += transform.position.y - lastJumpPos.y;
            lastJumpPos = transform.position;
        }

        // Warmth handling
        WarmthLevel -= warmthDecrease * Time.fixedDeltaTime;
        // Net change per second is warmthIncrease minus warmthDecrease while warming, so with both
        // at 0.003 warmth holds steady; the setter clamps each step.
        WarmthLevel += warmthIncrease * Time.fixedDeltaTime * (isWarming ? 1 : 0);

        // Reads the clamped field, so reaching exactly 0 restarts.
        if (warmthLevel <= 0)
        {
            Restart();
        }

        // Jump buffering handling
        if (jumpBuffered && Time.time - jumpStartTime <= jumpBufferTime && IsGrounded)
        {
            // Replays the jump; OnJump now sees IsGrounded true and clears the buffer.
            OnJump();
        }
        else if (jumpBuffered && Time.time - jumpStartTime > jumpBufferTime)
        {
            // A press older than jumpBufferTime is discarded.
            jumpBuffered = false;
        }

        // Animations
        if (!IsGrounded)
        {
            animator.SetBool("walking", false);
        }
        else
        {
            animator.SetBool("walking", (impact != 0));
        }

        // flying is set on leaving the ground and cleared on landing; jumping is cleared when
        // flying begins and again once grounded with the jump over.
        if (animator.GetBool("flying") && IsGrounded)
        {
            animator.SetBool("flying", false);
        }

        if (!animator.GetBool("flying") && !IsGrounded)
        {
            animator.SetBool("jumping", false);
            animator.SetBool("flying", true);
        }

        if (animator.GetBool("jumping") && IsGrounded && !IsJumping)
        {
            animator.SetBool("jumping", false);
        }
    }

    private void Update()
    {
        warmFillArea.color = new Color(
            coldColor.r + ((warmColor.r - coldColor.r) * warmthLevel),
            coldColor.g + ((warmColor.g - coldColor.g) * warmthLevel),
            coldColor.b + ((warmColor.b - coldColor.b) * warmthLevel));

        warmthBar.value = warmthLevel;
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.blue;
        if (backPaw != null)
        {
            // Shows the paw ground-check rays; the midpoint ray is not drawn.
            Gizmos.DrawRay(backPaw.position, groundCheckRadius * Vector2.down);
        }

        if (frontPaw != null)
        {
            Gizmos.DrawRay(frontPaw.position, groundCheckRadius * Vector2.down);
        }
    }
}
