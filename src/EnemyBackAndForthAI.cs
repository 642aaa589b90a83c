/*
 * Patrols along x between minPoint and maxPoint, and chases the Player when a ray toward it hits
 * the Player within eyeSight while the Player stands inside that range. Update picks direction and
 * facing each frame and stores them in moveFactor and toA. FixedUpdate turns moveFactor into
 * horizontal velocity and leaves vertical velocity to physics. When a chase starts with the Player
 * behind the enemy's facing, a coroutine briefly shows the first child. Touching the Player
 * destroys the enemy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemyBackAndForthAI : MonoBehaviour
{
    public float speed = 5.0f;
    public float eyeSight = 10f;

    public Vector3 minPoint;
    public Vector3 maxPoint;

    private GameObject player;
    private Rigidbody2D rigidBody2D;
    private bool toA; // determines if going to position A
    private bool foundPlayer;
    private int moveFactor; // determines speed and direction
    private bool trackingPlayer;
    // Start is called before the first frame update
    void Start()
    {
        rigidBody2D = GetComponent<Rigidbody2D>();
        toA = true;

        player = GameObject.Find("Player");
        // The first child starts hidden, and Egad shows it only briefly.
        transform.GetChild(0).gameObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
        // The ray runs from the enemy toward the Player with z zeroed and stops at eyeSight; it
        // reports the first collider hit, so an obstacle in between hides the Player.
        RaycastHit2D hit = Physics2D.Raycast(transform.position, new Vector3(player.transform.position.x, player.transform.position.y, 0) - transform.position, eyeSight);

        if (hit)
        {
            if (hit.collider.tag == "Player")
            {
                foundPlayer = true;
            }

            else
            {
                foundPlayer = false;
            }
        }

        else
        {
            foundPlayer = false;
        }

        // The range test is strict and uses only x, so a Player standing exactly on a bound is not
        // chased.
        if (foundPlayer && player.transform.position.x > minPoint.x && player.transform.position.x < maxPoint.x) // need to determine whether or not player is between the movement minimum and maximum
        {
            // Egad starts before trackingPlayer is set, so it sees the previous frame's value and
            // shows the child only on the first frame of a chase.
            StartCoroutine(Egad());

            trackingPlayer = true;

            // check to see where player is
            if(transform.position.x > player.transform.position.x)
            {
                moveFactor = -1; // go towards player
                toA = true; // facing towards minPoint/A
                FlipSprite(toA);
            }

            else
            {
                moveFactor = 1; // go towards player
                toA = false; // facing towards maxPoint/B
                FlipSprite(toA);
            }
        }

        else if (toA)
        {
            trackingPlayer = false;
            // The enemy walks toward minPoint until it reaches it, then turns; on the turning
            // frame moveFactor keeps its old value.
            if(transform.position.x > minPoint.x)
            {
                moveFactor = -1;
            }

            else
            {
                toA = false;
            }
            FlipSprite(toA);
        }

        else
        {
            trackingPlayer = false;

            if(transform.position.x < maxPoint.x)
            {
                moveFactor = 1;
            }
            else
            {
                toA = true;
            }
            FlipSprite(toA);
        }
    }

    private void FixedUpdate()
    {
        // moveFactor is 0 until Update first sets it, then -1 or 1; speed 5 at fixedDeltaTime 0.02
        // gives 5*0.02*10 = 1 unit per second.
        rigidBody2D.velocity = new Vector2(moveFactor * Time.fixedDeltaTime * speed * 10, rigidBody2D.velocity.y);
    }

    private void FlipSprite(bool flipNegPos)
    {
        Vector3 temp = transform.localScale;

        // True faces toward minPoint with x scale 0.8, and false mirrors it to -0.8, so any other
        // x scale is replaced.
        if(flipNegPos)
        {
            temp.x = 0.8f;
        }
        else
        {
            temp.x = -0.8f;
        }

        transform.localScale = temp;
    }

    private IEnumerator Egad()
    {
        if(!trackingPlayer) // if you're tracking player, this code won't work to keep saying "Egad"
        {
            // The child shows only when the Player is behind the current facing: on the maxPoint
            // side while heading to A, or on the minPoint side while heading to B.
            if (player.transform.position.x > transform.position.x && toA)
            {
                transform.GetChild(0).gameObject.SetActive(true);
                // The child stays visible for half a second before it is hidden again.
                yield return new WaitForSeconds(0.5f);
                transform.GetChild(0).gameObject.SetActive(false);
            }

            else if (player.transform.position.x < transform.position.x && !toA)
            {
                transform.GetChild(0).gameObject.SetActive(true);
                yield return new WaitForSeconds(0.5f);
                transform.GetChild(0).gameObject.SetActive(false);
            }
        }
        
    }


    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.gameObject.tag == "Player")
        {
            Destroy(gameObject);
        }
    }
}
