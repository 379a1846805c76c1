/*
 * Drives a grid-based guard. It patrols Path tiles and spots the player and suspicious objects
 * through a view cone plus line-of-sight rays. It reacts by chasing and shooting, by searching
 * around a spot, or by walking up to an object, and later returns to its patrol. Update runs once
 * per frame: it refreshes visibility and the suspicious list, runs the branch for the current
 * state, then advances any pending A* search, whose path later frames follow node by node. The
 * state setters are the only place where speed and cone material change. Damage replaces the enemy
 * with a stunned body once life drops to zero.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Enemy : MonoBehaviour
{
    /// <summary>
    /// Move patrols corridors, Alert chases and shoots, Search paths to random points near a
    /// target, GoBack returns to the patrol point, DirectCheck walks up to a seen object. None holds
    /// until Start sets Move.
    /// </summary>
    enum EnemyState { None, Move, Alert, Search, GoBack, DirectCheck }

    /// <summary>
    /// Indexed [row, column], which is [z, x] in world terms, matching width = GetLength(1) and
    /// height = GetLength(0).
    /// </summary>
    Block[,] level;
    int width, height;

    EnemyState state;
    int life;
    int lifeMax = 1;

    int startX, startY;

    Vector3 nextMove;
    /// <summary>
    /// The cell the enemy left on its latest patrol step. Patrol avoids stepping straight back into
    /// it, and GoBack paths to it.
    /// </summary>
    int lastX, lastY;

    GameObject fov;
    Renderer[] fovRenderers;
    /// <summary>
    /// Mean seconds between shots while in Alert; see the shot roll in Update.
    /// </summary>
    float periodShoot = 0.1f;

    Material fovMat;
    Material seenFovMat;
    Material searchFovMat;

    AStar aStar;
    /// <summary>
    /// True while a path search spread over frames is running; StartAStar ignores new requests
    /// while it holds.
    /// </summary>
    bool aStarComputing = false;
    DateTime aStarStart;
    /// <summary>
    /// Null means no path is held yet, which each state branch takes as the cue to request one;
    /// nodeIndex is the node last reached on the path.
    /// </summary>
    List<AStarNode> nodeList;
    int nodeIndex;
    int aStarGoalX, aStarGoalY;

    Vector3 lastPlayerPosition;

    bool playerVisible;
    bool lastPlayerVisible;
    float playerVisibilityTimer;

    /// <summary>
    /// Rebuilt every frame by GetSuspiciousObjects, which skips anything already in
    /// suspiciousThingsChecked.
    /// </summary>
    List<GameObject> suspiciousThings = new List<GameObject>();
    List<GameObject> suspiciousThingsChecked = new List<GameObject>();

    Transform targetTransform;
    Vector3 targetPosition;

    /// <summary>
    /// Counts finished paths in the current Search; reaching searchAttemptsMax switches to GoBack.
    /// </summary>
    int searchAttempts = 0;
    int searchAttemptsMax = 5;

    float stateStartTime;

    GameObject player;
    GameObject dynamicsParent;

    float speedMove = 1;
    float speedAlert = 4;
    /// <summary>
    /// The value Move uses; the state setters copy speedMove or speedAlert into it.
    /// </summary>
    float speed = 1;

    /// <summary>
    /// Limits both the view cone and the length of the line-of-sight rays.
    /// </summary>
    public float fovDistance = 20;

    public GUISkin skin;


    void Start()
    {
        level = LevelManager.Get().level;
        width = level.GetLength(1);
        height = level.GetLength(0);

        lastX = Mathf.RoundToInt(transform.position.x);
        lastY = Mathf.RoundToInt(transform.position.z);
        startX = lastX;
        startY = lastY;

        // Each enemy gets its own patrol pace between 0.6 and 1 unit per second.
        speedMove = UnityEngine.Random.Range(0.6f, 1f);
        life = lifeMax;

        this.fov = transform.Find("fieldOfViewRoot").gameObject;
        this.fovMat = (Material)Resources.Load("Materials/fov");
        this.seenFovMat = (Material)Resources.Load("Materials/seenFov");
        this.searchFovMat = (Material)Resources.Load("Materials/searchFov");
        this.fovRenderers = fov.GetComponentsInChildren<Renderer>();

        // The A* search sees the grid only through GetNeighbors.
        this.aStar = new AStar(new AStar.GetNeighbors(GetNeighbors));

        player = GameObject.FindGameObjectWithTag("Player");

        dynamicsParent = LevelManager.Get().GetDynamicsParent();

        // state is still None here, so the setter's guard passes; MoveToNextPath then picks the
        // first patrol step.
        SetMoveState();
        MoveToNextPath();
    }

    /// <summary>
    /// The two-argument form passes mass -1, which Damage reads as "use the stunned body's own
    /// mass".
    /// </summary>
    public void Damage(int d) { Damage(d, Vector3.zero, 0); }
    public void Damage(int d, Vector3 speed) { Damage(d, speed, -1); }

    /// <summary>
    /// With lifeMax 1, any hit of 1 or more kills. The enemy is then replaced by a stunnedEnemyRoot
    /// body at the same pose, which is given speed as an impact. Unity's Destroy takes effect after
    /// the current frame's updates, so transform is still valid for the spawn below.
    /// </summary>
    public void Damage(int d, Vector3 speed, float mass)
    {
        life -= d;
        Debug.Log("life " + life);

        if (life <= 0)
        {
            player.GetComponent<Player>().AddKill();
            Destroy(gameObject);

            GameObject o = (GameObject)Instantiate(Resources.Load("Prefabs/Characters/stunnedEnemyRoot"), transform.position, transform.rotation);
            o.transform.parent = dynamicsParent.transform;
            if (mass == -1)
            {
                mass = o.GetComponent<InertObject>().mass;
            }
            o.GetComponent<InertObject>().SetImpact(speed, mass);
        }
    }

    /// <summary>
    /// Every state setter follows this pattern. It returns early when already in that state, so
    /// calling it again does not reset the timer or drop the path. Otherwise it sets speed and cone
    /// material, clears nodeList and stamps stateStartTime.
    /// </summary>
    void SetMoveState()
    {
        if (state == EnemyState.Move) { return; }
        Debug.Log(Time.time + " - Move");
        state = EnemyState.Move;

        this.speed = this.speedMove;
        this.fov.GetComponent<Fov>().SetMaterial(this.fovMat);

        this.nodeList = null;
        
        stateStartTime = Time.time;
    }

    void SetAlertState()
    {
        if (state == EnemyState.Alert) { return; }
        Debug.Log(Time.time + " - Alert");
        state = EnemyState.Alert;

        this.speed = this.speedAlert;
        this.fov.GetComponent<Fov>().SetMaterial(this.seenFovMat);

        this.searchAttempts = 0;
        this.searchAttemptsMax = 2;
        this.nodeList = null;

        stateStartTime = Time.time;
    }

    void SetGoBackState()
    {
        if (state == EnemyState.GoBack) { return; }
        Debug.Log(Time.time + " - Go Back");
        state = EnemyState.GoBack;

        this.speed = this.speedMove;
        this.fov.GetComponent<Fov>().SetMaterial(this.fovMat);

        this.nodeList = null;

        stateStartTime = Time.time;
    }

    void SetSearchState(Vector3 target)
    {
        if (state == EnemyState.Search) { return; }
        Debug.Log(Time.time + " - Search");
        state = EnemyState.Search;

        this.speed = this.speedAlert;
        this.fov.GetComponent<Fov>().SetMaterial(this.searchFovMat);

        this.searchAttempts = 0;
        this.searchAttemptsMax = 5;
        this.nodeList = null;

        stateStartTime = Time.time;

        // Because of the early return, a Search already underway keeps its original target.
        this.targetPosition = target;
    }

    void SetDirectCheckState(Transform t)
    {
        if (state == EnemyState.DirectCheck) { return; }
        Debug.Log(Time.time + " - DirectCheck");
        state = EnemyState.DirectCheck;

        this.speed = this.speedAlert;
        this.fov.GetComponent<Fov>().SetMaterial(this.searchFovMat);

        this.nodeList = null;

        stateStartTime = Time.time;

        // The transform is followed while it exists; targetPosition keeps the last known spot if
        // it goes away.
        this.targetTransform = t;
        this.targetPosition = t.position;
    }

    /// <summary>
    /// Checks the four neighbouring cells for Path tiles. When only one exit exists, it is returned
    /// even if it is the cell just left, so dead ends turn the enemy around. With two or more, the
    /// cell just left is removed; at most one entry matches it, so at least one remains, and a
    /// random one is chosen. For example, in a straight corridor entered from the left, only the
    /// right cell survives. Returns false with x, y at the current cell when no neighbour is Path.
    /// </summary>
    bool LookForNextPath(out int x, out int y)
    {
        int offsetX = Mathf.RoundToInt(transform.position.x);
        int offsetY = Mathf.RoundToInt(transform.position.z);
        x = offsetX;
        y = offsetY;

        List<int[]> tentatives = new List<int[]>();

        if (x > 0 && level[y, x - 1].type == global::Type.Path)
        {
            tentatives.Add(new int[] { x - 1, y });
        }
        if (x < level.GetLength(1) - 1 && level[y, x + 1].type == global::Type.Path)
        {
            tentatives.Add(new int[] { x + 1, y });
        }
        if (y > 0 && level[y - 1, x].type == global::Type.Path)
        {
            tentatives.Add(new int[] { x, y - 1 });
        }
        if (y < level.GetLength(0) - 1 && level[y + 1, x].type == global::Type.Path)
        {
            tentatives.Add(new int[] { x, y + 1 });
        }

        if (tentatives.Count == 0)
        {
            return false;
        }
        if (tentatives.Count == 1)
        {
            x = tentatives[0][0];
            y = tentatives[0][1];
            return true;
        }

        tentatives.RemoveAll(coords => coords[0] == lastX && coords[1] == lastY);
        int selection = UnityEngine.Random.Range(0, tentatives.Count);
        x = tentatives[selection][0];
        y = tentatives[selection][1];
        return true;
    }


    void MoveToNextPath()
    {
        // With no Path neighbour, nextMove stays at the current position, so Move arrives at once
        // and a new step is tried next frame.
        nextMove = transform.position;

        int x, y;
        if (LookForNextPath(out x, out y))
        {
            // Records the cell being left before heading to the new one.
            this.lastX = Mathf.RoundToInt(transform.position.x);
            this.lastY = Mathf.RoundToInt(transform.position.z);

            nextMove = new Vector3(x, transform.position.y, y);
        }
    }

    /// <summary>
    /// Steps toward goal at speed and returns true on arrival. If the step would overshoot, or the
    /// enemy is within 0.005, it snaps exactly onto goal, so later RoundToInt lookups land on that
    /// cell. For example, at speed 4 and deltaTime 0.02 the step is 0.08, so an enemy 0.05 away
    /// snaps. Facing turns gradually toward the direction of travel.
    /// </summary>
    bool Move(Vector3 goal)
    {
        float distance = (goal - transform.position).magnitude;
        Vector3 direction = (goal - transform.position).normalized;
        Vector3 increment = direction * speed * Time.deltaTime;
        if (increment.magnitude > distance || distance < 0.005f)
        {
            transform.position = goal;
            return true;
        }
        transform.position += direction * speed * Time.deltaTime;
        if (direction.sqrMagnitude != 0)
        {
            Quaternion rot = Quaternion.LookRotation(direction);
            transform.rotation = Quaternion.Slerp(transform.rotation, rot, Time.deltaTime * 5);
        }

        return false;
    }

    void Update()
    {
        // Drawn once per frame for the shot roll in Alert.
        float rnd = UnityEngine.Random.Range(0f, 1f);
        playerVisible = IsPlayerVisible();
        // Resets on every change, so the timer measures how long the current visibility has
        // lasted.
        if (this.playerVisible != this.lastPlayerVisible)
        {
            this.playerVisibilityTimer = 0;
        }
        this.playerVisibilityTimer += Time.deltaTime;
        if (playerVisible)
        {
            // Keeps the last spot where the player was seen, which Alert chases after the player
            // drops out of view.
            this.lastPlayerPosition = player.transform.position;
        }

        suspiciousThings = GetSuspiciousObjects();

        #region STATES
        // MOVE
        if (state == EnemyState.Move)
        {
            if (Move(nextMove))
            {
                MoveToNextPath();
            }

            if (playerVisible)
            {
                SetAlertState();
            }

            // Checked after the player test, so a suspicious object found in the same frame
            // overrides Alert.
            if (suspiciousThings.Count > 0)
            {
                // An object in line of sight is walked up to. One that was only detected, such as
                // a shock wave not in sight, starts a Search around it.
                if (IsVisible(suspiciousThings[0]))
                {
                    SetDirectCheckState(suspiciousThings[0].transform);
                }
                else
                {
                    SetSearchState(suspiciousThings[0].transform.position);
                }
            }
        }

        // ALERT
        else if (state == EnemyState.Alert)
        {
            // Each frame shoots with chance deltaTime / periodShoot, about one shot per
            // periodShoot seconds on average. At 0.02 s frames that is 0.2 per frame, roughly 10
            // shots per second.
            if (playerVisible && rnd < Time.deltaTime / periodShoot)
            {
                if (player.GetComponent<Player>().GetLife() > 0)
                {
                    Shoot();
                }
            }

                // The view cone faces the last seen player position independently of the body's
                // heading.
                Quaternion rot = Quaternion.LookRotation(lastPlayerPosition - transform.position);
                fov.transform.rotation = rot;

                // The enemy moves only when the player is hidden or 3 or more units away, so it
                // fires at a visible nearby player from where it stands.
                if (!playerVisible || (lastPlayerPosition - transform.position).magnitude >= 3)
                {
                    if (Move(lastPlayerPosition))
                    {
                        // Reaching the last seen spot with the player still hidden starts a search
                        // there, with the cone turned back to the body's facing.
                        if (!playerVisible)
                        {
                            fov.transform.localRotation = Quaternion.identity;
                            SetSearchState(lastPlayerPosition);
                        }
                    }
                }
        }

        // SEARCH
        else if (state == EnemyState.Search)
        {
            if (this.nodeList == null)
            {
                // The search radius grows with time in state. cursor runs from 0.5 to 1 over the
                // first 5 seconds, so the radius goes from 2.5 to 5; at 3 seconds, cursor is 0.8
                // and the radius is 4. The first attempt uses radius 0 and goes straight to the
                // target cell.
                float cursor = (Time.time - stateStartTime) / 10f;
                cursor = Mathf.Clamp(cursor, 0, 0.5f) + 0.5f;
                int x, y;
                Vector3 target = this.targetPosition;
                float r;
                if (searchAttempts == 0) { r = 0; }
                else { r = Mathf.Lerp(0, 5, cursor); }
                GetValidRandomPointAround(target.x, target.z, r, out x, out y);
                // While a search is already running this call is ignored, so repeating this branch
                // each frame starts only one.
                StartAStar(x, y);
            }
            else
            {
                for (int i = 0; i < nodeList.Count - 1; i++)
                {
                    Debug.DrawLine(new Vector3(nodeList[i].x, 0.7f, nodeList[i].y),
                                    new Vector3(nodeList[i + 1].x, 0.7f, nodeList[i + 1].y),
                                    Color.red, 3);
                }
                // nodeIndex advances only when the next node is reached.
                if (nodeIndex < nodeList.Count - 1)
                {
                    Vector3 target = new Vector3(nodeList[nodeIndex + 1].x, transform.position.y, nodeList[nodeIndex + 1].y);
                    if (Move(target))
                    {
                        nodeIndex++;
                    }
                }
                else
                {
                    // Dropping the finished path makes the next frame pick a new random goal.
                    this.nodeList = null;
                    this.searchAttempts++;
                    if (this.searchAttempts == this.searchAttemptsMax)
                    {
                        SetGoBackState();
                    }
                }
            }

            // Transitions are tested only while a path is held. DirectCheck is tested after Alert,
            // so it wins when both apply in one frame.
            if (this.nodeList != null && this.playerVisible)
            {
                SetAlertState();
            }

            if (this.nodeList != null && suspiciousThings.Count > 0 && IsVisible(suspiciousThings[0]))
            {
                SetDirectCheckState(suspiciousThings[0].transform);
            }
        }

        // BACK
        else if (state == EnemyState.GoBack)
        {
            if (this.nodeList == null)
            {
                // Paths to the cell last left while patrolling. On arrival, the Move state resumes
                // toward nextMove, the patrol step chosen before the enemy left.
                StartAStar(this.lastX, this.lastY);
            }
            else
            {
                for (int i = 0; i < nodeList.Count - 1; i++)
                {
                    Debug.DrawLine(new Vector3(nodeList[i].x, 0.7f, nodeList[i].y),
                        new Vector3(nodeList[i + 1].x, 0.7f, nodeList[i + 1].y),
                        Color.red, 3);
                }
                if (nodeIndex < nodeList.Count - 1)
                {
                    Vector3 target = new Vector3(nodeList[nodeIndex + 1].x, transform.position.y, nodeList[nodeIndex + 1].y);
                    if (Move(target))
                    {
                        nodeIndex++;
                    }
                }
                else
                {
                    this.nodeList = null;
                    SetMoveState();
                }
            }

            if (this.nodeList != null && this.playerVisible)
            {
                SetAlertState();
            }
            if (this.nodeList != null && suspiciousThings.Count > 0)
            {
                if (IsVisible(suspiciousThings[0]))
                {
                    SetDirectCheckState(suspiciousThings[0].transform);
                }
                else
                {
                    SetSearchState(suspiciousThings[0].transform.position);
                }
            }
        }

        // DIRECT CHECK
        else if (state == EnemyState.DirectCheck)
        {
            // Unity's null test also counts a destroyed object as null.
            if (targetTransform != null)
            {
                targetPosition = targetTransform.position;
            }

            Quaternion rot = Quaternion.LookRotation(targetPosition - transform.position);
            fov.transform.rotation = rot;

            // Within 1 unit, the object is marked checked so it is never reported again, and a
            // search starts around the spot.
            if ((targetPosition - transform.position).magnitude < 1f)
            {
                if (targetTransform != null)
                {
                    suspiciousThingsChecked.Add(targetTransform.gameObject);
                }
                else
                {
                    Debug.Log("TARGET NULL!!");
                }
                fov.transform.localRotation = Quaternion.identity;
                SetSearchState(targetPosition);
            }
            else
            {
                Move(targetPosition);
            }

            if (playerVisible)
            {
                SetAlertState();
            }
        }
        #endregion

        #region A*
        // FindPath is called every frame while a search is pending, from the enemy's current cell
        // each time; a true result ends the search.
        if (aStarComputing)
        {
            bool pathFound;
            if (this.aStar.FindPath(Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.z), aStarGoalX, aStarGoalY, out nodeList, out pathFound))
            {
                DateTime now = DateTime.Now;
                if (nodeList != null)
                {
                    Debug.Log(Time.time + " AStar found in " + (now - aStarStart));
                }
                else
                {
                    // A missing path becomes a one-node path at the current cell, which the states
                    // treat as already finished. Search counts it as a spent attempt, and GoBack
                    // returns to Move.
                    nodeList = new List<AStarNode>();
                    nodeList.Add(new AStarNode(Mathf.RoundToInt(transform.position.x), Mathf.RoundToInt(transform.position.z)));
                    Debug.Log(Time.time + " AStar NOT found in " + (now - aStarStart));
                }

                aStarComputing = false;
            }

            // Debug
            if (Global.showAStar)
            {
                List<AStarNode> closedSet = aStar.GetClosedSet();
                List<AStarNode> openSet = aStar.GetOpenSet() ?? new List<AStarNode>();

                foreach (AStarNode node in closedSet)
                {
                    Debug.DrawLine(new Vector3(node.x, 0, node.y), new Vector3(node.x + 0.3f, 0, node.y), Color.red);
                }
                foreach (AStarNode node in openSet)
                {
                    Debug.DrawLine(new Vector3(node.x, 0, node.y), new Vector3(node.x + 0.3f, 0, node.y), Color.green);
                }
            }
        }
        #endregion

        // Stored for the next frame's change test on the visibility timer.
        lastPlayerVisible = playerVisible;
    }

    /// <summary>
    /// Picks a point in the square of half-side radius around the reference. It resamples up to 20
    /// more times while Utils.IsInRange accepts both coordinates and the cell is a Wall. A sample
    /// rejected by Utils.IsInRange ends the loop and is returned as is. If every sample lands on a
    /// wall, the rounded reference is returned. With radius 0, every sample equals the rounded
    /// reference.
    /// </summary>
    void GetValidRandomPointAround(float refX, float refY, float radius, out int x_, out int y_)
    {
        int MAX = 20;

        int x = Mathf.RoundToInt(refX + UnityEngine.Random.Range(-radius, radius));
        int y = Mathf.RoundToInt(refY + UnityEngine.Random.Range(-radius, radius));
        while (Utils.IsInRange(x, 0, width) && Utils.IsInRange(y, 0, height) &&
                level[y, x].type == global::Type.Wall && MAX > 0)
        {
            x = Mathf.RoundToInt(refX + UnityEngine.Random.Range(-radius, radius));
            y = Mathf.RoundToInt(refY + UnityEngine.Random.Range(-radius, radius));
            MAX--;
        }
        if (!Utils.IsInRange(x, 0, width) || !Utils.IsInRange(y, 0, height) ||
                level[y, x].type != global::Type.Wall)
        {
            x_ = x;
            y_ = y;
        }
        else
        {
            x_ = Mathf.RoundToInt(refX);
            y_ = Mathf.RoundToInt(refY);
        }
    }

    /// <summary>
    /// Spawns a bullet 0.4 units up, aimed at the player's current position, under the level's
    /// dynamics parent. The raw offset is passed as direction and the bullet normalizes it. origin
    /// marks this enemy, so its own shot ignores it.
    /// </summary>
    void Shoot()
    {
        GameObject bulletRoot = (GameObject)Instantiate(Resources.Load("Prefabs/bulletRoot"),
                                                            transform.position + Vector3.up * 0.4f, Quaternion.identity);
        bulletRoot.transform.parent = dynamicsParent.transform;
        Bullet b = bulletRoot.GetComponent<Bullet>();
        b.direction = player.transform.position - transform.position;
        b.origin = this.gameObject;
    }

    /// <summary>
    /// True when the point is ahead of the cone's forward, with |dotRight| below √2/2, and closer
    /// than fovDistance. This makes a cone 45 degrees either side of forward. A target 30 degrees
    /// off gives dotRight 0.5 and is inside; one 60 degrees off gives about 0.87 and is outside.
    /// </summary>
    bool IsInFOV(Vector3 pos)
    {
        Vector3 dir = pos - transform.position;
        Vector3 dirNormalized = dir.normalized;
        float dotRight = Vector3.Dot(dirNormalized, fov.transform.right);
        float dotFwd = Vector3.Dot(dirNormalized, fov.transform.forward);
        if (dotFwd > 0 && Mathf.Abs(dotRight) < Mathf.Sqrt(2) / 2 && dir.magnitude < fovDistance)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Casts a ray from half a unit above the enemy toward the object plus offset, up to
    /// fovDistance. It is true only when the first collider hit belongs to that object, so anything
    /// in between blocks sight.
    /// </summary>
    bool IsVisible(GameObject o, Vector3 targetOffset)
    {
        RaycastHit hit;
        Vector3 v = (o.transform.position + targetOffset) - (transform.position + Vector3.up * 0.5f);
        Debug.DrawLine(transform.position + Vector3.up * 0.5f, transform.position + Vector3.up * 0.5f + v, Color.red);
        bool b = Physics.Raycast(transform.position + Vector3.up * 0.5f, v, out hit, fovDistance);
        return b && (hit.collider.gameObject == o);
    }

    bool IsVisible(GameObject o)
    {
        return IsVisible(o, Vector3.zero);
    }

    /// <summary>
    /// The player must be both inside the cone and in line of sight; the ray aims half a unit above
    /// the player's origin.
    /// </summary>
    bool IsPlayerVisible()
    {
        return IsInFOV(player.transform.position) &&
                IsVisible(player, Vector3.up * 0.5f);
    }

    /// <summary>
    /// Collects colliders within fovDistance of the eye point. Objects with a child named
    /// "suspicious" count when they are in the cone and in sight. ShockWave-tagged colliders count,
    /// regardless of view, when the enemy is within half their x scale of their centre. Anything
    /// already checked is skipped.
    /// </summary>
    List<GameObject> GetSuspiciousObjects()
    {
        List<GameObject> suspiciousObjects = new List<GameObject>();

        Collider[] things = Physics.OverlapSphere(transform.position + Vector3.up * 0.5f, fovDistance);

        foreach (Collider c in things)
        {
            if (c.transform.Find("suspicious") != null && IsInFOV(c.transform.position) &&
                IsVisible(c.collider.gameObject))
            {
                if (!suspiciousThingsChecked.Contains(c.gameObject))
                {
                    suspiciousObjects.Add(c.gameObject);
                }
            }
            else if (c.tag == "ShockWave")
            {
                float distance;
                distance = (c.collider.transform.position - transform.position).magnitude;
                if (distance < c.transform.localScale.x / 2 && !suspiciousThingsChecked.Contains(c.gameObject))
                {
                    suspiciousObjects.Add(c.gameObject);
                }
            }
        }

        return suspiciousObjects;
    }

    /// <summary>
    /// Stores the rounded goal and resets nodeIndex; the A* region of Update then drives the search
    /// until it finishes.
    /// </summary>
    void StartAStar(float x, float y)
    {
        if (!aStarComputing)
        {
            aStarGoalX = Mathf.RoundToInt(x);
            aStarGoalY = Mathf.RoundToInt(y);
            Debug.Log(Time.time + "A* from " + transform.position.x + "x" + transform.position.z + " to " + aStarGoalX + "x" + aStarGoalY);
            nodeIndex = 0;
            aStarComputing = true;
            aStarStart = DateTime.Now;
        }
    }

    /// <summary>
    /// Offers the four orthogonal neighbours whose cell is not a Wall. When Utils.IsInRange rejects
    /// the node's coordinates for a direction, the || short-circuits: that neighbour is added
    /// without reading level.
    /// </summary>
    List<AStarNode> GetNeighbors(AStarNode node)
    {
        List<AStarNode> result = new List<AStarNode>();

        if (!Utils.IsInRange(node.x, 1, width) || !Utils.IsInRange(node.y, 0, height) ||
                    level[node.y, node.x - 1].type != global::Type.Wall)
            result.Add(new AStarNode(node.x - 1, node.y));

        if (!Utils.IsInRange(node.x, 0, width - 1) || !Utils.IsInRange(node.y, 0, height) ||
                level[node.y, node.x + 1].type != global::Type.Wall)
            result.Add(new AStarNode(node.x + 1, node.y));

        if (!Utils.IsInRange(node.x, 0, width) || !Utils.IsInRange(node.y, 1, height) ||
                level[node.y - 1, node.x].type != global::Type.Wall)
            result.Add(new AStarNode(node.x, node.y - 1));

        if (!Utils.IsInRange(node.x, 0, width) || !Utils.IsInRange(node.y, 0, height - 1) ||
                level[node.y + 1, node.x].type != global::Type.Wall)
            result.Add(new AStarNode(node.x, node.y + 1));

        return result;
    }

    void OnGUI()
    {
        float w = Screen.width,
                h = Screen.height;

        GUI.skin = skin;
        // 0.03125 is 1/32 of the screen height, for example 24 px on a 768 px screen.
        GUI.skin.label.fontSize = (int)(0.03125f * h);

        // Debug
        if (Global.showEnemyState)
        {
            string stateString = string.Empty;
            if (state == EnemyState.Alert)
            {
                stateString = "!";
            }
            if (state == EnemyState.DirectCheck)
            {
                stateString = "->X";
            }
            if (state == EnemyState.GoBack)
            {
                stateString = "h";
            }
            if (state == EnemyState.Move)
            {
                stateString = ":)";
            }
            if (state == EnemyState.Search)
            {
                stateString = "?";
            }

            Vector3 pos = Camera.main.WorldToViewportPoint(transform.position);
            // Viewport y counts from the bottom and GUI y from the top, hence 1 - pos.y; the extra
            // 0.03 lifts the label above the enemy's point.
            GUI.Label(new Rect(pos.x * w, (1 - pos.y - 0.03f) * h, w, h), stateString);
        }
    }
}
