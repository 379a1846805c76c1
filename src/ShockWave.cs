/*
 * A visual ring grows from nothing to a diameter of 2·radius while fading out, then destroys
 * itself. It takes radius/speed seconds, e.g. 0.5 s for the defaults 5 and 10.
 */
using UnityEngine;

public class ShockWave : MonoBehaviour
{
    private float start;
    private float duration;
    public float radius = 5f;
    public float speed = 10f;

    // Use this for initialization
    private void Start()
    {
        start = Time.time;
        duration = radius / speed;
        transform.localScale = Vector3.zero;
    }
    
    // Update is called once per frame
    private void Update()
    {
        float nTime = (Time.time - start) / duration;
        // Only x and z scale; nTime above 1 makes alpha negative just before destruction.
        transform.localScale = new Vector3(radius * nTime * 2f, 1, radius * nTime * 2f);
        GetComponentInChildren<Renderer>().material.color = new Color(1, 1, 1, 1 - nTime);
        if(nTime > 1f)
            Destroy(gameObject);
    }
}
