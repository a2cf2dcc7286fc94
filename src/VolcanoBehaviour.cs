/*
 * Erupts in repeating 10-second rounds, firing one projectile every 0.1 seconds upward from its
 * own position with a random sideways spread and force.
 */
using UnityEngine;

public class VolcanoBehaviour : MonoBehaviour
{
    private float nextFire = 0f;
    private float fireRate = 0.1f;
    private float nextRound = 0f;
    private float roundsRate = 10f;
    private float waitDuration = 6f;
    private bool hostile = false;    
    private Vector2 direction;
    private float spreadX;
    private float launchForce;
    private GameObject clone;
    public GameObject projectile;
    public Transform spitPoint;

    void Update()
    {
        if (Time.time > nextRound)
        {
            nextRound = Time.time + roundsRate;
            hostile = true;
        }

        // Each round is hostile only for its first 4 seconds: a round starting at 10 sets
        // nextRound to 20, so firing stops after 14.
        if ((nextRound - waitDuration) < Time.time)
            hostile = false;

        if (hostile && Time.time > nextFire)
        {            
            nextFire = Time.time + fireRate;
            clone = Instantiate(projectile, transform.position, Quaternion.identity) as GameObject;
            spreadX = Random.Range(-0.2f, 0.2f);
            launchForce = Random.Range(150f, 300f);
            // The direction is not normalized, so the applied force is slightly larger than
            // launchForce.
            direction = new Vector2(spreadX, 1f);            
            clone.GetComponent<Rigidbody2D>().AddForce(direction * launchForce);
        }
    }


}
