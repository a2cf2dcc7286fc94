/*
 * Makes the flower spit a projectile at the "Jumper" object when it is within range and on the
 * correct side, then waits for a cooldown. Update starts the animation and schedules
 * FireProjectile, which launches along the direction Update last computed.
 */
using UnityEngine;

public class SpitterFlowerBehaviour : MonoBehaviour
{
    private GameObject jumper;
    private float fireRadius = 4f;
    private float fireRate = 4f;
    private float nextFire;
    private float speed = 3f;    
    private GameObject clone;
    public GameObject projectile;
    public Transform spitPoint;
    private Animator anim;
    private Vector2 dir;

    void Start()
    {
        jumper = GameObject.Find("Jumper");
        anim = GetComponent<Animator>();
    }

    void Update()
    {
        dir = jumper.transform.position - spitPoint.position;
        if ((Time.time > nextFire) && (dir.magnitude < fireRadius))
        {
            // With zero rotation it fires only when Jumper is over 0.2 units to its left,
            // otherwise only when over 0.2 units to its right.
            if (((transform.rotation.y == 0f) && (transform.position.x > (jumper.transform.position.x) + 0.2f)) ||
                ((transform.rotation.y != 0f) && (transform.position.x < (jumper.transform.position.x) - 0.2f)))
            {
                anim.SetBool("SpitState", true);
                Invoke("FireProjectile", 0.45f);
                nextFire = Time.time + fireRate;
                return;
            }
        }
        anim.SetBool("SpitState", false);
    }

    void FireProjectile()
    {
        clone = Instantiate(projectile, spitPoint.position, Quaternion.identity) as GameObject;
        // dir is refreshed every frame, so the 0.45 s delayed shot aims where Jumper was on the
        // latest frame.
        clone.GetComponent<Rigidbody2D>().velocity = dir.normalized * speed;
    }


}
