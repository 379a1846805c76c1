/*
 * The player avatar reads input for movement, melee slashes, range weapons and grabbing or
 * throwing nearby InertObjects, and it tracks life, goals, kills and level time. Update handles
 * one-shot keys and button presses, and it returns early while a menu is open or the player is
 * dead. FixedUpdate moves the CharacterController, picks the nearest grabbable object, advances
 * any slash or held object, and checks whether the player has left the level grid. The Get*Action
 * methods choose commands from isHolding and actionObject, and both the input dispatch and the HUD
 * labels use them. Menu pauses the game through Time.timeScale while showMenu is set.
 */
using System;
using UnityEngine;

public class Player : MonoBehaviour
{
    // Players component attributes
    private bool showMenu;
    /// <summary>
    /// Only takes effect together with showMenu. Space sets both flags, and choosing a weapon
    /// clears both.
    /// </summary>
    private bool showWeaponMenu;
    /// <summary>
    /// Set by TestEndGame; it stops Escape from closing the victory screen.
    /// </summary>
    private bool levelFinished;
    private LevelManager levelManager;
    private GameObject dynamicsParent;
    private CharacterController controller;
    private int life;
    private int nbGoals;
    /// <summary>
    /// Zero until the first lethal hit; Update opens the menu two seconds after this time.
    /// </summary>
    private float timeDeath;
    /// <summary>
    /// Defaults to Arrow, the first enum value.
    /// </summary>
    private Player.Weapon rangeWeapon;

    // Gui attributes
    public GUISkin skin;
    public Texture2D mouseLeft;
    public Texture2D mouseRight;
    public Texture2D mouseMiddle;
    public Texture2D space;

    // Play attributes
    private float totalLevelTime;
    private int nbKills;

    // Actions attributes
    private enum Command
    {
        None, Slash, Shoot, Grab, Drop, Throw
    }
    /// <summary>
    /// True from Slash until SlashUpdate sees normalized time pass 1.
    /// </summary>
    private bool isSlashing;
    private float slashStart;
    private Vector3 slashDirection;
    private Transform slash;
    /// <summary>
    /// Recomputed every FixedUpdate by CheckAroundObjects; null when nothing grabbable is near.
    /// </summary>
    private GameObject actionObject;
    private GameObject heldObject;
    private bool isHolding;

    // Variables to balance the game
    private float speed = 7f;
    private int lifeMax = 10;
    public enum Weapon
    {
        /// <summary>
        /// NbWeapons sizes ammo, and the order Arrow, Bomb, Mine matches the indices 0, 1, 2 used
        /// directly in Shoot and OnGUI.
        /// </summary>
        Arrow, Bomb, Mine, NbWeapons
    }
    /// <summary>
    /// Starting stock: 10 arrows, 1 bomb, 2 mines.
    /// </summary>
    private int[] ammo = new int[(int) Weapon.NbWeapons]{ 10, 1, 2 };
    private float slashDuration = 0.25f;

    // Use this for initialization
    private void Start()
    {
        controller = GetComponent<CharacterController>();

        life = lifeMax;
        slash = transform.Find ("slashRoot");
        // Sets the child's scale to the inverse of the player's x scale so the slash keeps unit
        // size; a player scaled 2 gives the slash 0.5.
        slash.transform.localScale = Vector3.one / transform.localScale.x;
        levelManager = LevelManager.Get();
        dynamicsParent = levelManager.GetDynamicsParent ();
    }

    public void Damage(int d)
    {
        // No knockback: zero speed and mass.
        Damage(d, Vector3.zero, 0f);
    }

    /// <summary>
    /// Pushes the player's own InertObject first, then clamps life at 0. Only the first lethal hit
    /// stamps timeDeath. Example: life 3 and d 5 give life 0.
    /// </summary>
    public void Damage(int d, Vector3 speed, float mass)
    {
        GetComponent<InertObject> ().SetImpact (speed, mass);
        life -= d;
        if (life <= 0)
        {
            life = 0;
            if (timeDeath == 0f)
                timeDeath = Time.time;
        }
    }

    /// <summary>
    /// Capped at lifeMax, so 8 + 5 gives 10.
    /// </summary>
    public void Heal(int h)
    {
        life += h;
        if (life > lifeMax)
            life = lifeMax;
    }

    public int GetLife()
    {
        return life;
    }

    public int GetLifeMax()
    {
        return lifeMax;
    }

    public void AddAmmo(Player.Weapon w,int a)
    {
        ammo[(int) w] += a;
    }

    public void AddGoalReached()
    {
        nbGoals++;
    }

    public void AddKill()
    {
        nbKills++;
    }

    /// <summary>
    /// Searches a 1.5 sphere centred half a unit above the pivot and keeps the closest InertObject
    /// not tagged Player. It is cleared first, so it is null when none is found.
    /// </summary>
    private void CheckAroundObjects ()
    {
        Collider[] cols = Physics.OverlapSphere (transform.position + Vector3.up * 0.5f, 1.5f);
        actionObject = null;
        foreach (Collider col in cols)
        {
            if (col.GetComponent<InertObject>() != null && col.tag != "Player")
            {
                if (actionObject == null)
                    actionObject = col.gameObject;
                else
                {
                    // Distances are measured from the player's pivot, not from the sphere centre.
                    Vector3 rel = (col.transform.position - transform.position);
                    if (rel.magnitude < (actionObject.transform.position - transform.position).magnitude)
                        actionObject = col.gameObject;
                }
            }
        }
    }

    /// <summary>
    /// Each branch fires only for the selected weapon and only with ammo left, using up one unit.
    /// Bombs and mines spawn at the player's feet under the dynamics parent.
    /// </summary>
    private void Shoot()
    {
        // Single shoot arrow
        if (rangeWeapon == Weapon.Arrow && ammo[0] > 0)
        {
            Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
            GameObject bullet = (GameObject)Instantiate (Resources.Load("Prefabs/bulletRoot"), transform.position + Vector3.up * 0.4f, Quaternion.identity);
            bullet.transform.parent = dynamicsParent.transform;
            Bullet b = bullet.GetComponent<Bullet>();
            // Built from the mouse ray's origin rather than its hit point, with y zeroed so the
            // arrow flies flat; it is not normalized here.
            b.direction = new Vector3 (ray.origin.x - transform.position.x, 0, ray.origin.z - transform.position.z);
            b.origin = gameObject;
            ammo[0]--;
        }

        // Boum
        if(rangeWeapon == Weapon.Bomb && ammo[(int) Weapon.Bomb] > 0)
        {
            GameObject bomb = (GameObject) Instantiate(Resources.Load("Prefabs/Items/bombRoot"), transform.position, Quaternion.identity);
            bomb.transform.parent = dynamicsParent.transform;
            ammo[(int) Weapon.Bomb]--;
        }

        // Turn on mine
        if(rangeWeapon == Weapon.Mine && ammo[(int) Weapon.Mine] > 0)
        {
            GameObject mine = (GameObject) Instantiate(Resources.Load("Prefabs/Items/mineRoot"), transform.position, Quaternion.identity);
            mine.transform.parent = dynamicsParent.transform;
            ammo[(int) Weapon.Mine]--;
        }
    }

    private void Slash()
    {
        // A click during a running slash is ignored.
        if(!isSlashing)
        {
            Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
            isSlashing = true;
            slashStart = Time.time;
            slashDirection = new Vector3(ray.origin.x, transform.position.y, ray.origin.z) - transform.position;
            slashDirection.Normalize();
        }
    }

    /// <summary>
    /// nTime runs from 0 to 1 over 0.25 s. The head is re-aimed at the mouse every step. Its offset
    /// is forward 3·sin(πt) plus right 3·sin(2πt), which gives forward 2.12 and right 3 at t 0.25,
    /// forward 3 at t 0.5, and forward 2.12 and right -3 at t 0.75, tracing a loop.
    /// </summary>
    private void SlashUpdate()
    {
        float nTime = (Time.time - slashStart) / slashDuration;

        // Compute slash head position
        Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
        slashDirection = new Vector3(ray.origin.x, transform.position.y, ray.origin.z) - transform.position;
        slash.transform.rotation = Quaternion.LookRotation(slashDirection);
        float amplitude = 3f;
        slash.transform.localPosition = slash.transform.forward * amplitude * Mathf.Sin(nTime * Mathf.PI) + 
                                        slash.transform.right * amplitude * Mathf.Sin(2 * nTime * Mathf.PI);

        // Find if enemies were hit
        Vector3 po = (slash.transform.position - transform.position);
        // A radius of 3.5 covers the head's full reach of 3 plus margin.
        Collider[] cols = Physics.OverlapSphere (transform.position + Vector3.up * 0.5f, amplitude + 0.5f);
        foreach (Collider col in cols)
        {
            Vector3 ropo = col.transform.position - transform.position;
            // A hit needs the collider to lie within the head's distance plus 0.5 and within 60
            // degrees of the head direction, since a dot above 0.5 means an angle under 60.
            if (ropo.magnitude < po.magnitude + 0.5f && Vector3.Dot(po.normalized, ropo.normalized) > 0.5f)
            {
                // Check if hitted by wall
                int mask = ~((int) Utils.GetGroundObjectMask() | (int) Utils.GetShockWaveMask());
                RaycastHit hitInfo;
                if (!Physics.Raycast(transform.position + Vector3.up * 0.5f, ropo, out hitInfo, po.magnitude + 0.5f, mask) ||
                    hitInfo.collider.gameObject == col.gameObject)
                {
                    // Damage runs on every physics step that the enemy stays inside the arc.
                    if(col.tag == "Enemy")
                        col.GetComponent<Enemy>().Damage(1);
                    if(col.tag == "Bomb")
                        col.GetComponent<Bomb>().Boom();
                }
            }
        }

        // Reset flag
        if (nTime > 1f)
            isSlashing = false;
    }

    /// <summary>
    /// GetTertiaryAction returns Grab only when actionObject is set. The "suspicious" child is
    /// added once and stays after the object is dropped.
    /// </summary>
    private void Grab()
    {
        isHolding = true;
        heldObject = actionObject;
        if(heldObject.transform.Find("suspicious") == null)
        {
            // Suspicious are objects that can go through walls
            GameObject game = new GameObject("suspicious");
            game.transform.parent = heldObject.transform;
        }
    }

    private void Drop()
    {
        isHolding = false;
        heldObject = null;
    }

    /// <summary>
    /// Throws toward the mouse horizontally at speed 10 with mass 80. The hold is released even
    /// when the object has no InertObject.
    /// </summary>
    private void Throw()
    {
        Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
        Vector3 dir = new Vector3(ray.origin.x - transform.position.x, 0, ray.origin.z - transform.position.z);
        InertObject io = heldObject.GetComponent<InertObject>();
        if(io)
            io.SetImpact(dir.normalized * 10f, 80);
        isHolding = false;
        heldObject = null;
    }

    /// <summary>
    /// Draws the held object toward the player at walking speed until it is within 0.5. If the
    /// object was destroyed, the Unity null check clears the hold.
    /// </summary>
    private void HoldUpdate()
    {
        if( heldObject != null )
        {
            Vector3 dir = transform.position - heldObject.transform.position;
            if (dir.magnitude > 0.5f)
                heldObject.transform.position += dir.normalized * speed * Time.deltaTime;
        }
        else
            isHolding = false;
    }

    private Command GetMainAction()
    {
        if (!isHolding)
            return Command.Slash;
        else
            return Command.Drop;
    }

    private Command GetSecondaryAction()
    {
        if (!isHolding)
            return Command.Shoot;
        else
            return Command.Throw;
    }

    /// <summary>
    /// Drop takes priority while holding; otherwise Grab when a grabbable object is near, else
    /// None, which Action ignores.
    /// </summary>
    private Command GetTertiaryAction()
    {
        if (isHolding)
            return Command.Drop;
        if (actionObject != null && actionObject.GetComponent<InertObject>() != null)
            return Command.Grab;
        return Command.None;
    }

    private void Action(Command c)
    {
        if (c == Command.Slash)
            Slash();
        else if (c == Command.Grab)
            Grab();
        else if (c == Command.Drop)
            Drop();
        else if (c == Command.Shoot)
            Shoot();
        else if (c == Command.Throw)
            Throw();
    }

    /// <summary>
    /// Supplies the HUD labels; the Shoot label depends on the selected range weapon.
    /// </summary>
    private string GetActionName(Command c)
    {
        if (c == Command.None)
            return string.Empty;
        else if (c == Command.Slash)
            return "Slash";
        else if (c == Command.Grab)
            return "Grab";
        else if (c == Command.Drop)
            return "Drop";
        else if (c == Command.Throw)
            return "Throw";
        else if (c == Command.Shoot)
        {
            if (rangeWeapon == Weapon.Arrow)
                return "Shoot arrow";
            else if (rangeWeapon == Weapon.Bomb)
                return "Drop bomb";
            else if (rangeWeapon == Weapon.Mine)
                return "Drop mine";
            return "Range weapon to be name";
        }
        return "Action to be named";
    }

    // Update is called once per frame
    private void Update()
    {
        // Screen shot
        if(Input.GetKeyDown(KeyCode.F1))
        {
            if(Global.debug)
            {
                DateTime now = System.DateTime.Now;
                // Builds a file name of year, month, day, then hour, minute, second, with
                // two-digit parts.
                string name = now.Year + now.Month.ToString("D2") + now.Day.ToString("D2") +"_"+
                              now.Hour.ToString("D2") + now.Minute.ToString("D2") + now.Second.ToString("D2") + ".png";
                Application.CaptureScreenshot("D:\\tmp\\screenshots\\" + name);
            }
        }

        // Escape for menu mode
        if (Input.GetKeyDown (KeyCode.Escape) && life > 0 && !levelFinished)
        {
            // Escape works only while alive and before the level ends, and it always closes the
            // weapon menu.
            showMenu = !showMenu;
            showWeaponMenu = false;
        }

        // Enemy state bubble
        if(Input.GetKeyDown(Global.enemyStateKey))
            Global.showEnemyState = !Global.showEnemyState;

        // A star visualization
        if(Input.GetKeyDown(Global.aStarKey))
            Global.showAStar = !Global.showAStar;

        // FOV visualization
        if(Input.GetKeyDown(Global.fovKey))
            Global.showFOV = !Global.showFOV;

        // Switch to menu view
        if (Time.time - timeDeath > 2f && life <= 0)
            showMenu = true;

        // Menu
        if( MenuManager.Get().gameState != MenuManager.GameState.Play || showMenu || life <= 0)
            return;

        // Count intime
        totalLevelTime += Time.deltaTime;
        
        // Standard action
        if (Input.GetButtonDown ("Fire1"))
            Action(GetMainAction());

        // Within range action
        if (Input.GetButtonDown("Fire2"))
            Action(GetSecondaryAction());

        // Look around action
        if(Input.GetButtonDown("Fire3"))
            Action(GetTertiaryAction());

        // Switch between range weapons
        if (Input.GetKeyDown(KeyCode.Space) && !showWeaponMenu)
        {
            // Space pauses through showMenu, since Menu stops time whenever it is set.
            showMenu = true;
            showWeaponMenu = true;
        }
    }

    // Update is called once per frame 50 Hz
    private void FixedUpdate()
    {
        // Menu
        if( MenuManager.Get().gameState != MenuManager.GameState.Play || showMenu)
            return;

        // Check if there is action of the player available
        CheckAroundObjects ();

        // Handle player basic movement
        if (controller && life > 0)
        {
            float h = Input.GetAxis ("Horizontal");
            float v = Input.GetAxis ("Vertical");
            Vector3 velocity = new Vector3 (h, 0, v);
            // Keeps diagonals from being faster: h = v = 1 has length 1.414 and is scaled to 1,
            // while smaller analog input is kept.
            if (velocity.magnitude > 1f)
                velocity.Normalize();
            // Moves at speed 7 units per second.
            controller.Move (velocity * Time.deltaTime * speed);
        }

        // Handle slash movements
        if (isSlashing)
            SlashUpdate ();

        if (isHolding)
            HoldUpdate ();

        // Out of level test
        if (
            !Utils.IsInRange ((int)transform.position.x, 0, levelManager.GetWidth ()) ||
            !Utils.IsInRange ((int)transform.position.z, 0, levelManager.GetHeight ()))
            TestEndGame();
    }

    public void TestEndGame()
    {
        // Writes this run's time and kills under keys made from the level name. Once showMenu is
        // set, FixedUpdate returns early, so this runs once per exit.
        if (nbGoals == levelManager.GetNbGoalsMax ())
        {
            showMenu = true;
            levelFinished = true;
            // Save best time and kills
            PlayerPrefs.SetFloat (levelManager.GetLevelName () + "*Time", totalLevelTime);
            PlayerPrefs.SetInt (levelManager.GetLevelName () + "*Kills", nbKills);
            PlayerPrefs.Save ();
        }
    }

    private void OnGUI()
    {
        float w = Screen.width;
        float h = Screen.height;

        // Global settings
        GUI.skin = skin;
        GUI.skin.label.fontSize = (int)(0.03125f * h);
        GUI.skin.button.fontSize = (int)(0.03125f * h);

        // Display life
        string bottomLeftText = "Life " + life + "/" + lifeMax + "\n" + 
                                "Goals " + nbGoals + "/" + levelManager.GetNbGoalsMax();
        // Both margins are taken from the screen width.
        GUI.Label(new Rect(0.02f * w, 0.02f * w, w, h), bottomLeftText);

        // Display information of Range weapons available
        GUI.skin.label.alignment = TextAnchor.LowerLeft;
        bottomLeftText = "Arrows " + ammo[0];
        bottomLeftText += "\nBombs " + ammo[1];
        bottomLeftText += "\nMines " + ammo[2];
        GUI.Label(new Rect(0.02f * w, 0, w, h), bottomLeftText);

        // Stick controls
        GUI.DrawTexture(new Rect (0.96f * w, 0.02f * w, 0.05f * h, 0.05f * h), space);
        // Icons sit at 96% of the width, 0.07 of the height apart, in the same rows as the labels
        // below: Space, middle, left and right buttons.
        GUI.DrawTexture(new Rect (0.96f * w, 0.02f * w + 0.07f * h, 0.05f * h, 0.05f * h), mouseMiddle);
        GUI.DrawTexture(new Rect (0.96f * w, 0.02f * w + 0.14f * h, 0.05f * h, 0.05f * h), mouseLeft);
        GUI.DrawTexture(new Rect (0.96f * w, 0.02f * w + 0.21f * h, 0.05f * h, 0.05f * h), mouseRight);

        // Same thing for texts
        GUI.skin.label.alignment = TextAnchor.UpperRight;
        string o = GetActionName(GetTertiaryAction());
        // Holding gives "Drop - Zoom"; with nothing to act on it reads just "Zoom".
        o = (o == string.Empty) ? "Zoom" : o + " - Zoom";
        // UpperRight in a rect 0.96 of the width wide makes each label end just left of its icon.
        GUI.Label(new Rect(0.0f, 0.02f * w, 0.96f * w, h), "Weapon menu");
        GUI.Label(new Rect(0.0f, 0.02f * w + 0.07f * h, 0.96f * w, h), o);
        GUI.Label(new Rect(0.0f, 0.02f * w + 0.14f * h, 0.96f * w, h), GetActionName(GetMainAction()));
        GUI.Label(new Rect(0.0f, 0.02f * w + 0.21f * h, 0.96f * w, h), GetActionName(GetSecondaryAction()));

        // Reset alignement
        GUI.skin.label.alignment = TextAnchor.UpperLeft;

        // Print menu if needed
        Menu ();
    }

    /// <summary>
    /// Runs on every GUI event and sets Time.timeScale each time. Screens take priority in this
    /// order: game over, level finished, weapon menu, pause.
    /// </summary>
    private void Menu()
    {
        float w = Screen.width;
        float h = Screen.height;

        // Menu mode
        if(showMenu)
        {
            // Game pause
            Time.timeScale = 0;

            // Text alignements
            GUI.skin.label.alignment = TextAnchor.MiddleCenter;

            // Game over menu
            if(life == 0)
            {
                GUI.Box(new Rect(0f, 0f, w, h), string.Empty);
                GUI.Label(new Rect(0f, 0f, w, h/2), "Game Over");
                if(GUI.Button(new Rect(0.4f * w, 0.65f * h, 0.2f * w, 0.1f * h), "Try again"))
                    levelManager.ReLoadLevel();
                if(GUI.Button(new Rect(0.4f * w, 0.8f * h, 0.2f * w, 0.1f * h), "Main menu"))
                    Application.LoadLevel(Application.loadedLevel);
            }
            // End game
            else if(levelFinished)
            {
                GUI.Box(new Rect(0f, 0f, w, h), string.Empty);
                string st = "Time " + totalLevelTime.ToString(".00") + " s\nKills " + nbKills;
                GUI.Label(new Rect(0f, 0f, w, h/4), "Congratulations");
                GUI.Label(new Rect(0f, h/4, w, h/4), st);
                if(GUI.Button(new Rect(0.4f * w, 0.5f * h, 0.2f * w, 0.1f * h), "Next Level"))
                    levelManager.LoadNextLevel();
                if(GUI.Button(new Rect(0.4f * w, 0.65f * h, 0.2f * w, 0.1f * h), "Try again"))
                    levelManager.ReLoadLevel();
                if(GUI.Button(new Rect(0.4f * w, 0.8f * h, 0.2f * w, 0.1f * h), "Main menu"))
                    Application.LoadLevel(Application.loadedLevel);
            }
            // Weapon menu
            else if(showWeaponMenu)
            {
                GUI.Box(new Rect(0.35f * w, 0.3f * h, 0.3f * w, 0.25f * h), string.Empty);
                if(GUI.Button(new Rect(0.4f * w, 0.325f * h, 0.2f * w, 0.05f * h), "Arrows"))
                {
                    rangeWeapon = Weapon.Arrow;
                    showMenu = false;
                    showWeaponMenu = false;
                }
                if(GUI.Button(new Rect(0.4f * w, 0.4f * h, 0.2f * w, 0.05f * h), "Bombs"))
                {
                    rangeWeapon = Weapon.Bomb;
                    showMenu = false;
                    showWeaponMenu = false;
                }
                if(GUI.Button(new Rect(0.4f * w, 0.475f * h, 0.2f * w, 0.05f * h), "Mines"))
                {
                    rangeWeapon = Weapon.Mine;
                    showMenu = false;
                    showWeaponMenu = false;
                }
            }
            // Pause menu
            else
            {
                GUI.Box(new Rect(0f, 0f, w, h), string.Empty);
                GUI.Label(new Rect(0f, 0f, w, h/2), "Pause");
                if(GUI.Button(new Rect(0.4f * w, 0.5f * h, 0.2f * w, 0.1f * h), "Resume"))
                    showMenu = !showMenu;
                if(GUI.Button(new Rect(0.4f * w, 0.65f * h, 0.2f * w, 0.1f * h), "Try again"))
                    levelManager.ReLoadLevel();
                if(GUI.Button(new Rect(0.4f * w, 0.8f * h, 0.2f * w, 0.1f * h), "Main menu"))
                    Application.LoadLevel(Application.loadedLevel);
            }

            // Reset alignement
            GUI.skin.label.alignment = TextAnchor.UpperLeft;
        }
        else
        {
            // Restore time speed
            Time.timeScale = 1;
        }
    }
}
