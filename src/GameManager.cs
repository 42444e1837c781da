/*
 * Keeps fixed-size pools of bullets, impact particle systems, enemy slots, sound events and popup
 * kill texts, and publishes them and key scene references through static fields so other scripts
 * can reach them. Awake builds the bullet and particle pools from prefabs and resets the shared
 * statics, and Start scales the UI to the screen width. Other scripts claim slots through
 * GetAvailableBullet, GetAvailableParticleSystem, SetEnemyInPool and addSound, and query them
 * through findClosestEnemyInRange and isSoundInRange. Each frame Update frees bullets after 0.9
 * seconds and particle systems after 1.4 seconds, counts sounds down, and fades the death overlay,
 * hit marker and popup texts.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameManager : MonoBehaviour
{
    /// <summary>
    /// Static copy of agentDestination, assigned in Awake.
    /// </summary>
    public static Transform agentDestinationGlobal;
    public Transform agentDestination;
    //PreAllocate bullets, trails, impact particles,
    public struct bulletObject
    {
        public GameObject gObject;
        public TrailRenderer trail;
        public Rigidbody rigidBody;
        public CapsuleCollider capsuleCollider;
        public BulletScript bulletScript;
        public TrailRendererHelper trailHelper;
        public ParticleSystem particleSystem;

        /// <summary>
        /// Marks a bullet in flight. GetAvailableBullet only returns slots where this is false, and
        /// Update clears it once lifetime reaches 0.9 seconds.
        /// </summary>
        public bool inUse;
        public bool canUse;
        /// <summary>
        /// Seconds since the bullet was marked in use, advanced only while inUse is true.
        /// </summary>
        public float lifetime;
    }

    public struct enemyObject
    {
        public GameObject gObject;
        public TrailRenderer trail;
        public Rigidbody rigidBody;
        public Collider collider;
        public EnemyScript script;
        public TrailRendererHelper trailHelper;
        public ParticleSystem particleSystem;

        public bool inUse;
        /// <summary>
        /// For enemies this marks a filled slot. Awake clears it for every slot, SetEnemyInPool
        /// sets it, and findClosestEnemyInRange only considers slots where it is set.
        /// </summary>
        public bool canUse;
        public float lifetime;
    }

    public struct particleSystemObject
    {
        public GameObject gObject;
        public ParticleSystem pSystem;

        public bool inUse;
        public bool canUse;
        public float lifetime;
    }

    public struct popupTextObject
    {
        public Text textObject;
        /// <summary>
        /// Alpha applied to the text each frame. A value of 0 or less marks the slot as free for
        /// enemyKilled.
        /// </summary>
        public float opacity;
        /// <summary>
        /// Seconds the text stays at full opacity before Update starts fading it.
        /// </summary>
        public float duration;
        public float lifetime;
    }

    public struct sound
    {
        /// <summary>
        /// Remaining seconds. Slots at 0 or less are free for addSound and are ignored by
        /// isSoundInRange, so the zero-initialized array starts with every slot free.
        /// </summary>
        public float timeAlive;
        public Vector3 location;
        /// <summary>
        /// Object that made the sound, so a listener can skip its own sounds by passing itself as
        /// ignoreObject.
        /// </summary>
        public GameObject source;
    }

    public static bulletObject[] bullets;
    public static enemyObject[] enemies;
    public static particleSystemObject[] particleSystems;
    public static sound[] sounds;
    /// <summary>
    /// These counts bound the pool loops, so each must match the length of the array that Awake
    /// creates from it.
    /// </summary>
    private int bulletPoolSize = 50;
    public static int enemyPoolSize = 20;
    private int particleSystemPoolSize = 15;
    public GameObject bulletPrefab;
    public Collider playerCollider;
    public GameObject particlePrefab;
    public RawImage blackFadeImage;
    /// <summary>
    /// Reset to true in Awake. While it is false, Update fades the black overlay in.
    /// </summary>
    public static bool playerLiving = true;
    public Canvas overheadCanvas;
    public GameObject bulletHole;
    public Text popupTextPrefab;
    public Image hitMarker;
    private popupTextObject[] popupTexts;
    public static Canvas overheadCanvasGlobal;

    private float blackFadeAlpha;
    public Image crosshair;

    //Level editing info
    public static int numEnemiesInLevel;
    public static int numEnemiesKilled;
    public static bool adsButtonActive;

    public static Collider playerColliderGlobal;
    public static PlayerScript playerScript;
    public static GameManager Instance;
    public static bool isPlayerTouchingGround;
    public static bool isShooting;

    /// <summary>
    /// Flipped on every GetAvailableBullet call, so successive calls scan the pool from alternate
    /// ends.
    /// </summary>
    private bool countBackwards;
    private float hitMarkerOpacity;

    /// <summary>
    /// Stores the enemy in the first slot whose canUse is false and caches its EnemyScript and
    /// Collider. If all enemyPoolSize slots are filled, the enemy is not stored, and registering
    /// the same enemy twice uses two slots.
    /// </summary>
    public void SetEnemyInPool(GameObject enemy)
    {
        for (int i = 0; i < enemyPoolSize; i++)
        {
            if (!enemies[i].canUse)
            {
                enemies[i].canUse = true;
                enemies[i].gObject = enemy;
                enemies[i].script = enemy.GetComponent<EnemyScript>();
                enemies[i].collider = enemy.GetComponent<Collider>();
                return;
            }
        }
    }

    public EnemyScript findClosestEnemyInRange(Vector3 location, float range)
    {
        int closestIndex = -1;
        // Starts the best squared distance just above range squared, so an enemy qualifies when
        // its squared distance is below range*range + 1. With range 10 the cutoff is 101.
        float closestDistance = range * range + 1;
        for (int i = 0; i < enemies.Length; i++)
        {
            // Skips empty slots and enemies with health 0 or less. Squared distances keep the same
            // ordering as real distances without a square root.
            if (enemies[i].canUse && enemies[i].script.health > 0)
            {
                float distance = Vector3.SqrMagnitude(location - enemies[i].gObject.transform.position);
                if (distance < closestDistance)
                {
                    closestDistance = distance;
                    closestIndex = i;
                }
            }
        }
        if (closestIndex != -1)
        {
            return enemies[closestIndex].script;
        }
        return null;
    }

    /// <summary>
    /// Claims the first slot whose timeAlive is 0 or less and returns false when all 15 slots are
    /// active. If timeAlive is passed as 0 or less, the slot is written but stays free.
    /// </summary>
    public bool addSound(Vector3 location, float timeAlive, GameObject source)
    {
        int freeIndex = -1;
        for (int i = 0; i < sounds.Length; i++)
        {
            if (sounds[i].timeAlive <= 0)
            {
                freeIndex = i;
                break;
            }
        }
        if (freeIndex != -1)
        {
            sounds[freeIndex].timeAlive = timeAlive;
            sounds[freeIndex].location = location;
            sounds[freeIndex].source = source;
            return true;
        }
        return false;
    }

    public Vector3 isSoundInRange(Vector3 location, float range, GameObject ignoreObject)
    {
        float rangeSquared = range * range;
        int closestIndex = -1;
        float closestDistance = rangeSquared + 1;
        for (int i = 0; i < sounds.Length; i++)
        {
            float distance = Vector3.SqrMagnitude(location - sounds[i].location);
            // Because the test uses <=, a later sound at an equal distance replaces an earlier
            // one. Sounds whose source is ignoreObject are skipped.
            if (sounds[i].timeAlive > 0 && distance <= closestDistance && sounds[i].source != ignoreObject)
            {
                closestDistance = distance;
                closestIndex = i;
            }
        }
        if (closestIndex != -1)
        {
            return sounds[closestIndex].location;
        }
        // Returned when no live sound from another source lies within range.
        return Vector3.zero;
    }

    /// <summary>
    /// Returns the index of a free bullet, or -1 when all 50 are in use. The first call scans from
    /// the last index and the next from index 0. The method does not set inUse itself.
    /// </summary>
    public int GetAvailableBullet()
    {
        if (countBackwards)
        {
            countBackwards = false;
        }
        else
        {
            countBackwards = true;
        }

        if (countBackwards)
        {
            for (int i = bulletPoolSize - 1; i >= 0; i--)
            {
                if (!bullets[i].inUse)
                {
                    return i;
                }
            }
        }
        else
        {
            for (int i = 0; i < bulletPoolSize; i++)
            {
                if (!bullets[i].inUse)
                {
                    return i;
                }
            }
        }
        return -1;
    }

    /// <summary>
    /// Returns the first free particle system from index 0, or -1 when all 15 are busy. It does not
    /// mark the slot.
    /// </summary>
    public int GetAvailableParticleSystem()
    {
        for(int i=0; i<particleSystemPoolSize; i++)
        {
            if(!particleSystems[i].inUse)
            {
                return i;
            }
        }
        return -1;
    }

    // Use this for initialization
    void Awake()
    {
        Instance = this;

        Application.targetFrameRate = 60;

        // Static fields keep their values across scene loads, so Awake resets them here.
        playerLiving = true;
        isShooting = false;
        playerColliderGlobal = playerCollider;
        agentDestinationGlobal = agentDestination;
        overheadCanvasGlobal = overheadCanvas;
        bullets = new bulletObject[bulletPoolSize];
        // Fifteen zero-initialized sound slots, all free because timeAlive is 0.
        sounds = new sound[15];
        adsButtonActive = false;
        numEnemiesInLevel = 0;
        numEnemiesKilled = 0;

        blackFadeAlpha = 0;

        //Initializes pool of bullets
        for (int i = 0; i < bulletPoolSize; i++)
        {
            //Get a lot of data from each components
            bullets[i].gObject = (GameObject)Instantiate(bulletPrefab, Vector3.zero, Quaternion.identity);
            bullets[i].trail = bullets[i].gObject.GetComponent<TrailRenderer>();
            bullets[i].rigidBody = bullets[i].gObject.GetComponent<Rigidbody>();
            bullets[i].capsuleCollider = bullets[i].gObject.GetComponent<CapsuleCollider>();
            bullets[i].particleSystem = bullets[i].gObject.GetComponent<ParticleSystem>();
            bullets[i].bulletScript = bullets[i].gObject.GetComponent<BulletScript>();
            bullets[i].trailHelper = bullets[i].gObject.GetComponent<TrailRendererHelper>();

            // Pooled bullets never collide with the player's own collider.
            Physics.IgnoreCollision(bullets[i].capsuleCollider, playerCollider);

            // Each bullet starts dormant: trail and collider off, and kinematic so physics does
            // not move it.
            bullets[i].trail.enabled = false;
            bullets[i].capsuleCollider.enabled = false;
            bullets[i].rigidBody.isKinematic = true;
            
            // Stores the slot index on the bullet's own script.
            bullets[i].bulletScript.indexInPool = i;
            bullets[i].trailHelper.TrailEnabled = false;
            bullets[i].canUse = true;
            bullets[i].inUse = false;
            bullets[i].lifetime = 0;
        }
        
        //Initializes particleSystems
        particleSystems = new particleSystemObject[particleSystemPoolSize];
        for (int i = 0; i < particleSystemPoolSize; i++)
        {
            particleSystems[i].gObject = (GameObject)Instantiate(particlePrefab, Vector3.zero, Quaternion.identity);
            particleSystems[i].pSystem = particleSystems[i].gObject.GetComponent<ParticleSystem>();

            // Stop and Clear leave each pooled system showing nothing until it is played again.
            particleSystems[i].pSystem.Stop();
            particleSystems[i].pSystem.Clear();

            particleSystems[i].canUse = true;
            particleSystems[i].inUse = false;
            particleSystems[i].lifetime = 0;
        }

        // Enemy slots start empty; SetEnemyInPool fills them at runtime.
        enemies = new enemyObject[enemyPoolSize];
        for(int i=0; i<enemyPoolSize; i++)
        {
            enemies[i].canUse = false;
        }

        // Expects the PlayerScript on the first child of the player collider's object.
        playerScript = playerCollider.transform.GetChild(0).GetComponent<PlayerScript>();
    }

    void Start()
    {
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
        popupTexts = new popupTextObject[10];
        for(int i=0; i<popupTexts.Length; i++)
        {
            popupTexts[i].textObject = Instantiate(popupTextPrefab);
            // Scales by Screen.width / 1920 * 2.5. A 1920-wide screen gives 2.5x and a 960-wide
            // screen gives 1.25x.
            popupTexts[i].textObject.rectTransform.sizeDelta = popupTexts[i].textObject.rectTransform.sizeDelta * Screen.width / 1920.0f * 2.5f;
            // The cast truncates, so a font size of 14 on a 1920-wide screen becomes 35.
            popupTexts[i].textObject.fontSize = (int)(popupTexts[i].textObject.fontSize * Screen.width / 1920.0f * 2.5f);
            popupTexts[i].textObject.transform.SetParent(overheadCanvas.transform);
            popupTexts[i].textObject.rectTransform.anchorMax = new Vector2(.5f, .2f);
            popupTexts[i].textObject.rectTransform.anchorMin = popupTexts[i].textObject.rectTransform.anchorMax;
            // Every popup starts centered horizontally at 30% of the screen height.
            popupTexts[i].textObject.rectTransform.position = new Vector3(Screen.width / 2f, Screen.height * .3f, 0);
        }
        hitMarker.rectTransform.sizeDelta = hitMarker.rectTransform.sizeDelta * Screen.width / 1920.0f * 2.5f;
        crosshair.rectTransform.sizeDelta = crosshair.rectTransform.sizeDelta * Screen.width / 1920.0f * 2.5f;
    }

    /// <summary>
    /// Shows the marker at full opacity at the screen projection of the world point. Update fades
    /// it at 2.5 per second, so it disappears after 0.4 seconds.
    /// </summary>
    public void showHitMarker(Vector3 position)
    {
        hitMarker.color = new Color(1, 1, 1, 1);
        hitMarkerOpacity = 1;
        hitMarker.rectTransform.position = Camera.main.WorldToScreenPoint(position);
    }

    /// <summary>
    /// Uses the first popup whose opacity is 0 or less, falling back to index 0 when none is free.
    /// It shifts every popup down by its own height so older texts stack below, then places the
    /// chosen one at the start position at double scale.
    /// </summary>
    public void enemyKilled()
    {
        int popupTextIndex = 0;
        bool foundEmptyText = false;
        for(int i=0; i<popupTexts.Length; i++)
        {
            if(!foundEmptyText && popupTexts[i].opacity <= 0)
            {
                popupTextIndex = i;
                foundEmptyText = true;
            }
            // This also moves the chosen popup, which is then repositioned below.
            popupTexts[i].textObject.rectTransform.position = new Vector3(popupTexts[i].textObject.rectTransform.position.x, popupTexts[i].textObject.rectTransform.position.y - popupTexts[i].textObject.rectTransform.sizeDelta.y);
        }
        popupTexts[popupTextIndex].textObject.rectTransform.position = new Vector3(Screen.width / 2f, Screen.height * .3f, 0);
        popupTexts[popupTextIndex].textObject.text = "ENEMY KILLED  100";
        popupTexts[popupTextIndex].opacity = 1;
        popupTexts[popupTextIndex].duration = 2;
        popupTexts[popupTextIndex].lifetime = 0;
        popupTexts[popupTextIndex].textObject.rectTransform.localScale = Vector3.one * 2;
    }

    public void SetPlayerLiving(bool value)
    {
        playerLiving = value;
        // On death, stretches the overlay to cover the whole screen before Update fades it in.
        if(!playerLiving)
            blackFadeImage.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
    }

    public void addBulletHole(Vector3 loc, Vector3 normal, Transform parent)
    {
        //Find orientiation to put texture
        Quaternion q = Quaternion.FromToRotation(Vector3.up, normal);
        GameObject hole = (GameObject)Instantiate(bulletHole, loc, q);
        hole.transform.parent = parent;
    }

    /// <summary>
    /// Returns a bullet slot to the same dormant state that Awake sets up.
    /// </summary>
    public void resetBullet(int i)
    {
        bullets[i].trail.enabled = false;
        bullets[i].capsuleCollider.enabled = false;
        bullets[i].inUse = false;
        bullets[i].rigidBody.isKinematic = true;
        bullets[i].canUse = true;
        bullets[i].lifetime = 0;
        bullets[i].trailHelper.TrailEnabled = false;
        // Makes a positive trail time negative. The check keeps repeated resets from flipping it
        // back to positive.
        if (bullets[i].trail.time > 0)
            bullets[i].trail.time *= -1;
    }
    // Update is called once per frame
    void Update()
    {
        if (!playerLiving)
        {
            //Fade
            blackFadeAlpha = Mathf.Clamp(blackFadeAlpha + Time.deltaTime * 1.5f, 0, 1);
            blackFadeImage.color = new Color(0, 0, 0, blackFadeAlpha);
        }

        if(hitMarkerOpacity > 0)
        {
            hitMarkerOpacity = Mathf.Clamp(hitMarkerOpacity - Time.deltaTime * 2.5f, 0, 1);
            hitMarker.color = new Color(1, 1, 1, hitMarkerOpacity);
        }

        for(int i=0; i<popupTexts.Length; i++)
        {
            // The colour uses the opacity from before this frame's fade step, so it lags one
            // frame.
            popupTexts[i].textObject.color = new Color(1, 1, 1, popupTexts[i].opacity);
            popupTexts[i].lifetime += Time.deltaTime;
            // Eases the scale toward 1. At 60 fps each frame closes about one sixth of the
            // remaining gap, so the double scale from enemyKilled shrinks quickly.
            popupTexts[i].textObject.rectTransform.localScale += (Vector3.one - popupTexts[i].textObject.rectTransform.localScale) * Time.deltaTime * 10;
            if (popupTexts[i].lifetime >= popupTexts[i].duration)
            {
                // After the 2-second duration, opacity drops by 2 per second, so the slot is free
                // again about 0.5 seconds later.
                popupTexts[i].opacity = Mathf.Clamp(popupTexts[i].opacity - Time.deltaTime * 2, 0, 1);
            }
        }

        for (int i = 0; i < bulletPoolSize; i++)
        {
            if (bullets[i].inUse)
            {
                //if it has been over .9 seconds since it was shot, get rid of it
                bullets[i].lifetime += Time.deltaTime;
                if (bullets[i].lifetime >= .9f)
                {    
                    bullets[i].trail.enabled = false;
                    bullets[i].capsuleCollider.enabled = false;
                    bullets[i].rigidBody.isKinematic = true;
                    bullets[i].inUse = false;
                    bullets[i].lifetime = 0;
                    bullets[i].trailHelper.TrailEnabled = false;
                    if (bullets[i].trail.time > 0)
                        bullets[i].trail.time *= -1;
                }
            }
            else
            {
                // Slots that are not in use are forced back to the dormant state every frame,
                // which also sets canUse again.
                bullets[i].trail.enabled = false;
                bullets[i].capsuleCollider.enabled = false;
                bullets[i].inUse = false;
                bullets[i].rigidBody.isKinematic = true;
                bullets[i].canUse = true;
                bullets[i].lifetime = 0;
                bullets[i].trailHelper.TrailEnabled = false;
                if (bullets[i].trail.time > 0)
                    bullets[i].trail.time *= -1;
            }
        }

        //Get rid of particle systems that have been in use for over 1.4 seconds because they have finished
        for(int i=0; i<particleSystemPoolSize; i++)
        {
            if (particleSystems[i].inUse)
            {
                particleSystems[i].lifetime += Time.deltaTime;
                // After 1.4 seconds the system is stopped, cleared and returned to the pool.
                if(particleSystems[i].lifetime >= 1.4f)
                {
                    particleSystems[i].inUse = false;
                    particleSystems[i].lifetime = 0;
                    particleSystems[i].pSystem.Stop();
                    particleSystems[i].pSystem.Clear();
                }
            }
        }

        //Timing out sounds
        for (int i = 0; i < sounds.Length; i++)
        {
            // Every slot counts down, including free ones, whose values simply go further below
            // zero and stay free.
            sounds[i].timeAlive -= Time.deltaTime;
        }
    }
}
