using UnityEngine;

public class DamageShockWave : MonoBehaviour
{
    private float start;
    private float duration;
    public float radius = 5f;
    public float speed = 10f;

    // Use this for initialization
    private void Start()
    {
        start = Time.time;
        // The wave grows to radius at the given speed: the defaults 5 / 10 give 0.5 s.
        duration = radius / speed;
        transform.localScale = Vector3.zero;
    }
    
    // Update is called once per frame
    private void Update()
    {
        // Shock wave visual expension
        float nTime = (Time.time - start) / duration;
        // The scale is the diameter, 2 * radius * nTime. Alpha falls with nTime.
        transform.localScale = new Vector3(radius * nTime * 2f, 1, radius * nTime * 2f);
        GetComponentInChildren<Renderer>().material.color = new Color(1, 1, 1, 1 - nTime);

        // Destroy
        if(nTime > 1f)
            Destroy(gameObject);
    }

    private void OnTriggerEnter(Collider c)
    {
        Vector3 dir = c.transform.position - transform.position;
        float mag = dir.magnitude;
        // Strength falls linearly from 1 at the centre to 0 at radius, and Lerp clamps beyond
        // that. A player 2.5 away in a radius-5 wave takes (int)(0.5 * 10) = 5 damage.
        float speedRatio = Mathf.Lerp(1, 0, mag / radius);

        if(c.tag == "Enemy")
            c.GetComponent<Enemy>().Damage(1, speedRatio * dir.normalized * 10f, 1000);
        else if(c.tag == "Player")
            c.GetComponent<Player>().Damage((int) (speedRatio * 10f), speedRatio * dir.normalized * 10f, 1000);
        else if(c.tag == "StunnedEnemy")
            c.GetComponent<InertObject>().SetImpact(speedRatio * dir.normalized * 10f, 1000);
        else if(c.GetComponent<InertObject> () != null)
            c.GetComponent<InertObject>().SetImpact(speedRatio * dir.normalized * 10f, 1000);

        // Only walls within a quarter radius are removed. Their grid cell, indexed [z, x] after
        // rounding, becomes Free.
        if(c.tag == "Wall" && mag < radius * 0.25f)
        {
            GameObject part = (GameObject) Instantiate(Resources.Load("Prefabs/Effects/wallParticlesRoot"), c.transform.position, Quaternion.identity);
            part.transform.parent = LevelManager.Get().GetDynamicsParent().transform;
            LevelManager.Get().level[Mathf.RoundToInt(c.transform.position.z), Mathf.RoundToInt(c.transform.position.x)].type = Type.Free;
            Destroy(c.gameObject);
        }

        if(c.tag == "Bomb")
        {
            // Bombs caught in the wave explode in turn.
            c.GetComponent<Bomb>().Boom();
        }
    }
}
