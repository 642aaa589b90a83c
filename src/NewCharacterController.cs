/*
 * Drives a 2D platformer character. Update reads input, sets animator parameters, flips facing,
 * respawns the character at startPosition below y -7 and starts sword attacks. FixedUpdate applies
 * horizontal velocity and a variable-height jump that keeps its upward speed while space is held,
 * for up to maxJumpTime. The two methods share state through horizontal, jump, jumpStart and
 * startJumpTime. A coroutine turns the sword collider on briefly after each attack, and touching
 * an Enemy sends the character back to startPosition.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NewCharacterController : MonoBehaviour
{
    private Rigidbody2D rigidBody2D;
    private CircleCollider2D circleCollider2D;
    private CapsuleCollider2D swordCollider;
    private Animator animator;
    public Vector3 startPosition;

    public int speed;
    public float fireRate = 0.8f;
    public int jumpForce;
    public float fallMultiplier; // make fall speed faster
    [SerializeField] private float startJumpTime;
    public float maxJumpTime;

    private float horizontal;
    [SerializeField] private bool jump;
    private bool facingRight;
    private bool jumpStart;
    private LayerMask groundLayer;
    private float nextFire;
    private bool firing;

    // Start is called before the first frame update
    void Start()
    {
        rigidBody2D = GetComponent<Rigidbody2D>();
        circleCollider2D = GetComponent<CircleCollider2D>();
        swordCollider = GetComponent<CapsuleCollider2D>();
        animator = GetComponent<Animator>();
        groundLayer = LayerMask.GetMask("groundLayer");

        transform.GetChild(0).gameObject.SetActive(false);

        facingRight = true;
    }

    // Update is called once per frame
    void Update()
    {
        bool onGround = isOnGround();
        // The raw axis has no smoothing, so keyboard input gives -speed, 0 or speed.
        horizontal = Input.GetAxisRaw("Horizontal") * speed;

        if(horizontal != 0)
        {
            animator.SetBool("isWalking", true);
        }

        else
        {
            animator.SetBool("isWalking", false);
        }

        // Facing flips by negating the x scale; facingRight stops the flip from repeating on later
        // frames.
        if (horizontal > 0 && !facingRight)
        {
            Vector3 temp = transform.localScale;
            temp.x *= -1;
            transform.localScale = temp;
            facingRight = true;
        }

        if (horizontal < 0 && facingRight)
        {
            Vector3 temp = transform.localScale;
            temp.x *= -1;
            transform.localScale = temp;
            facingRight = false;
        }

        // A jump begins only on the ground. The next FixedUpdate consumes jumpStart, and
        // startJumpTime opens the hold window.
        if (Input.GetKeyDown("space") & onGround)
        {
            jump = true;
            startJumpTime = Time.time;
            jumpStart = true;
        }

        // Falling below y -7 clears velocity and moves the character back to startPosition.
        if(transform.position.y <= -7.0f)
        {
            rigidBody2D.velocity = new Vector2(0, 0);
            transform.position = startPosition;
        }

        // nextFire limits the attack rate: with fireRate 0.8, an attack at t=3 blocks new attacks
        // until after t=3.8.
        if(Input.GetButtonDown("Fire1") && Time.time > nextFire)
        {
            firing = true;
            nextFire = Time.time + fireRate;
            animator.SetTrigger("attacking");
            StartCoroutine(waitSword());

            
        }

        animator.SetFloat("yVelocity", rigidBody2D.velocity.y);
        animator.SetBool("grounded", onGround);
    }

    private void FixedUpdate()
    {
        // Horizontal speed 5 at fixedDeltaTime 0.02 gives 5*0.02*10 = 1 unit per second, and
        // vertical velocity is kept.
        rigidBody2D.velocity = new Vector2(horizontal * Time.fixedDeltaTime * 10, rigidBody2D.velocity.y);

        if (jumpStart) // initial jump
        {
            rigidBody2D.velocity = new Vector2(rigidBody2D.velocity.x, jumpForce * Time.fixedDeltaTime * 10);
            jumpStart = false;
        }

        if (Input.GetKey("space"))
        {
            if (rigidBody2D.velocity.y > 0)
            {
                // While space is held and the body is still rising, upward speed is reset to the
                // jump speed until maxJumpTime has passed since the jump began; after that,
                // vertical speed drops to zero and the jump ends.
                if (jump && startJumpTime + maxJumpTime > Time.time)
                {
                    rigidBody2D.velocity = new Vector2(rigidBody2D.velocity.x, jumpForce * Time.fixedDeltaTime * 10);
                }

                else if (jump && startJumpTime + maxJumpTime < Time.time)
                {
                    rigidBody2D.velocity = new Vector2(rigidBody2D.velocity.x, 0);
                    jump = false;
                }
            }
        }
        else
        {
            if(jump)
            {
                // Releasing space during a jump swaps vertical velocity for a small downward
                // speed, which shortens the jump.
                rigidBody2D.velocity = new Vector2(rigidBody2D.velocity.x, -1.5f);
            }
            jump = false;
        }

        if (rigidBody2D.velocity.y < 0)
        {
            // Extra gravity scaled by fallMultiplier applies only while falling; inside
            // FixedUpdate, Time.deltaTime equals the fixed step.
            rigidBody2D.velocity += Vector2.up * Physics2D.gravity.y * fallMultiplier * Time.deltaTime;
        }
    }

    private bool isOnGround()
    {
        // The ground-check circle is cast 0.1 units downward against groundLayer only, and any hit
        // counts as standing on ground.
        RaycastHit2D hitInfo = Physics2D.CircleCast(circleCollider2D.bounds.center, circleCollider2D.radius, Vector2.down, 0.1f, groundLayer);

        return hitInfo.collider != null;
    }

    /// <summary>
    /// The sword collider is on from 0.1 to 0.4 seconds after the attack starts.
    /// </summary>
    IEnumerator waitSword()
    {
        yield return new WaitForSeconds(0.1f);
        swordCollider.enabled = true;
        yield return new WaitForSeconds(0.3f);
        swordCollider.enabled = false;
        firing = false;
    }

    /// <summary>
    /// Hitting an Enemy moves the character to startPosition but keeps its velocity, unlike the
    /// fall reset.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D col)
    {
        if(col.gameObject.tag == "Enemy")
        {
            transform.position = startPosition;
        }
    }
}
