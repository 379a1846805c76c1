/*
 * A dropped explosive counts down and then acts according to its type. A Timer bomb calls Boom,
 * which destroys the bomb and spawns a particle effect and a damage shockwave sized by radius. A
 * Proximity bomb arms instead: InitStill records where each visible nearby collider stands in
 * still, and SomethingMoved compares against that record once a second. OnGUI draws the remaining
 * seconds, or "Armed", next to the bomb, and Inactive bombs skip both Update and OnGUI.
 */
using UnityEngine;
using System.Collections.Generic;

public class Bomb : MonoBehaviour
{
    public enum BombType
    {
        Timer, Proximity, Triggered, Inactive
    }

    // Component attributes
    public GUISkin skin;
    /// <summary>
    /// Update has no branch for Triggered, so such a bomb goes off only when another component
    /// calls Boom, as DamageShockWave and Player's slash do.
    /// </summary>
    public BombType type;
    /// <summary>
    /// Loaded in Start and handed to the child Fov when a proximity bomb arms.
    /// </summary>
    private Material armed;

    // For proximity detection
    private Dictionary<int, Vector3> still;
    /// <summary>
    /// Bounds both the arming snapshot and every later scan; still stays null until arming, and
    /// Update uses that null as its one-shot arming flag.
    /// </summary>
    public float proximityRadius = 2f;
    private struct StillObject
    {
        private Vector3 position;
        private GameObject o;
    }

    // Balance variables
    public float radius = 15f;
    /// <summary>
    /// Keeps decreasing past zero; for Proximity it is the arming delay, and once it is negative
    /// OnGUI shows "Armed".
    /// </summary>
    private float duration = 5f;
    /// <summary>
    /// Only SomethingMoved decrements this, so the first scan comes one second after arming.
    /// </summary>
    private float periodCheck = 1f;
    private float yPhysicsOffset = 0.2f;

    // Use this for initialization
    private void Start()
    {
        armed = (Material) Resources.Load("Materials/searchFov");
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so transform.position is still readable for
    /// the effects spawned below.
    /// </summary>
    public void Boom()
    {
        // Destroy this bomb
        Destroy(gameObject);

        // Instantiate boom
        GameObject pBoom;
        pBoom = (GameObject) Instantiate(Resources.Load("Prefabs/Effects/bulletParticles"), transform.position, Quaternion.identity);
        pBoom.transform.parent = GameObject.Find("levelDynamics").transform;

        // Instantiate shockwave
        GameObject ground;
        ground = (GameObject) Instantiate(Resources.Load("Prefabs/Effects/DamageShockWaveRoot"));
        ground.transform.position = transform.position;
        // The shockwave's growth and damage falloff follow this bomb's radius, 15 by default.
        ground.GetComponent<DamageShockWave>().radius = radius;
        ground.transform.parent = GameObject.Find("levelDynamics").transform;
    }

    /// <summary>
    /// A collider is recorded only if a ray from just above the bomb, ignoring the shockwave layer,
    /// hits that collider first; anything hidden behind another object is not recorded.
    /// </summary>
    private void InitStill()
    {
        Collider[] cols = Physics.OverlapSphere(transform.position, proximityRadius);
        still = new Dictionary<int, Vector3>();
        foreach(Collider col in cols)
        {
            Vector3 ttl = col.transform.position - transform.position;
            RaycastHit hitInfo;
            if( Physics.Raycast(transform.position + Vector3.up * yPhysicsOffset, ttl, out hitInfo, ttl.magnitude, ~(int)Utils.GetShockWaveMask()) &&
                hitInfo.collider.gameObject == col.gameObject)
                still.Add(col.gameObject.GetInstanceID(), col.transform.position);
        }
        GetComponentInChildren<Fov>().SetMaterial(armed);
    }

    /// <summary>
    /// Returns true when a visible collider is missing from the snapshot or sits more than 0.5
    /// units from its recorded spot. A 0.3 drift is ignored and a 0.6 drift triggers. The timer is
    /// reset to 1 rather than carried over.
    /// </summary>
    private bool SomethingMoved()
    {
        periodCheck -= Time.deltaTime;
        if(periodCheck > 0 )
            return false;
        periodCheck = 1f;
        Collider[] cols = Physics.OverlapSphere(transform.position, proximityRadius);
        foreach(Collider col in cols)
        {
            Vector3 ttl = col.transform.position - transform.position;
            RaycastHit hitInfo;
            if( Physics.Raycast(transform.position + Vector3.up * yPhysicsOffset, ttl, out hitInfo, ttl.magnitude, ~(int)Utils.GetShockWaveMask()) &&
                hitInfo.collider.gameObject == col.gameObject)
            {
                if(!still.ContainsKey(col.gameObject.GetInstanceID()))
                    return true;
                float dist = (still[col.gameObject.GetInstanceID()] - col.transform.position).magnitude;
                if(dist > 0.5f)
                    return true;
            }
        }
        return false;
    }

    // Update is called once per frame
    private void Update()
    {
        // Only available if bomb armed
        if(type == BombType.Inactive)
            return;

        duration -= Time.deltaTime;

        if(type == BombType.Timer && duration < 0)
            Boom();
        // Arming happens on the first frame with duration below zero. The check below runs in that
        // same frame but returns false until a second has passed.
        if(type == BombType.Proximity && still == null && duration < 0)
            InitStill();
        if(type == BombType.Proximity && duration < 0 && SomethingMoved())
            Boom();
    }

    // Draw timer
    private void OnGUI()
    {
        // Only available if bomb armed
        if(type == BombType.Inactive)
            return;

        // Usefull for phone display plug
        float w = Screen.width;
        float h = Screen.height;

        // Global settings
        GUI.skin = skin;
        // A font one thirty-second of screen height, e.g. 33 pixels at 1080.
        GUI.skin.label.fontSize = (int) (0.03125f * h);

        Vector3 wPos = Camera.main.WorldToViewportPoint(transform.position);
        string time = "Armed";
        if(duration > 0)
            time = duration.ToString("0.0");
        // Viewport y grows upward while GUI y grows downward, hence 1 - y; the extra 0.03 lifts
        // the label slightly above the bomb.
        GUI.Label(new Rect(wPos.x * w, (1f - wPos.y - 0.03f) * h, w, h), time);
    }
}
