/*
 * Acts as a coin: when the Player touches it, it starts its pickup animation and adds one to a
 * coin counter, and it destroys itself when Death is called.
 */
using UnityEngine;

public class CoinBehaviour : MonoBehaviour
{
    private Animator animator;

    bool addedCoin;
    public GameObject coinCount;

    // Start is called before the first frame update
    void Start()
    {
        animator = GetComponent<Animator>();
        addedCoin = false;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
    private void OnTriggerEnter2D(Collider2D col)
    {
        if(col.gameObject.tag == "Player")
        {
            animator.SetBool("coinGet", true);
            // The flag stops repeated trigger entries before destruction from counting the same
            // coin twice.
            if(!addedCoin)
            {
                coinCount.GetComponent<CoinUIController>().coinCount += 1;
                addedCoin = true;
            }
        }
    }

    public void Death()
    {
        Destroy(gameObject);
    }
}
