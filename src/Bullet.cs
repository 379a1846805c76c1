/*
 * Moves a projectile in a straight line and, each frame, sweeps a ray over the stretch it just
 * covered, so a fast shot cannot skip past a thin collider. The collider hit decides the effect:
 * it damages a player or enemy other than its shooter, sets off a bomb, or pushes an inert object.
 * A hit on plain surfaces also spawns a ground-level shock wave next to the particles.
 */
using System;
using UnityEngine;

public class Bullet : MonoBehaviour
{
    public Vector3 direction;
    public GameObject origin;

    private GameObject player;
    private Player playerScript;
    private float speed = 200;

    void Start()
    {
        direction.Normalize();
        transform.rotation = Quaternion.LookRotation(direction);

        // At 200 units per second with a one-second lifetime, a shot travels at most about 200
        // units.
        Destroy(gameObject, 1);

        player = GameObject.FindGameObjectWithTag("Player");
        playerScript = player.GetComponent<Player>();
    }

    // Update is called once per frame
    void Update()
    {
        Vector3 oldPos = transform.position;
        transform.position += direction * speed * Time.deltaTime;

        RaycastHit hit;
        // The ray starts at the position before this frame's step and is exactly one step long.
        // With time scale zero the step has no length, so no hit is tested.
        if (Time.timeScale > 0 && Physics.Raycast(oldPos, direction, out hit, speed * Time.deltaTime))
        {
            if (hit.collider.tag == "ShockWave" || hit.collider.tag == "StunnedEnemy")
            {
                // Shock waves and stunned bodies are passed through, and the bullet keeps flying.
                return;
            }
            if (hit.collider.tag == "Bomb")
            {
                hit.collider.GetComponent<Bomb>().Boom();
            }
            if (hit.collider.tag == "Player" && hit.collider.gameObject != origin)
            {
                playerScript.Damage(1, direction * speed, 0.2f);
            }
            else if (hit.collider.tag == "Enemy" && hit.collider.gameObject != origin)
            {
                hit.collider.GetComponent<Enemy>().Damage(1, direction * speed, 0.2f);
            }
            else if (hit.collider.GetComponent<InertObject>() != null)
            {
                hit.collider.GetComponent<InertObject>().SetImpact(direction * speed, 0.2f);
            }

            // A hit on the shooting object leaves the bullet alive and moving.
            if (hit.collider.gameObject != origin)
            {
                Destroy(gameObject);
                GameObject bulletParticles = (GameObject)Instantiate(Resources.Load("Prefabs/Effects/bulletParticles"), hit.point, Quaternion.identity);
                bulletParticles.transform.parent = GameObject.Find("levelDynamics").transform;
                if (hit.collider.tag != "Enemy" && hit.collider.tag != "Player" && hit.collider.tag != "Bomb")
                {
                    bulletParticles = (GameObject)Instantiate(Resources.Load("Prefabs/Effects/shockWaveRoot"));
                    // The wave sits on the y = 0 plane, pushed 0.05 units out along the hit normal
                    // so it starts just in front of the surface.
                    bulletParticles.transform.position = new Vector3(hit.point.x + hit.normal.x * 0.05f, 0, hit.point.z + hit.normal.z * 0.05f);
                    bulletParticles.transform.parent = GameObject.Find("levelDynamics").transform;
                }
            }
        }
    }
}
