/*
 * Drives a first-person player from the view object this component sits on. Update reads keyboard
 * and mouse or touch input, moves the parent CharacterController with gravity, turns the view with
 * recoil offsets, bobs and sways the gun and applies aim-down-sights settings. FireBullet takes a
 * pooled bullet index from GameManager, enforces fire rate and ammo, launches the bullet with
 * spread and kicks gun and view back, and reloads finish through timed Invoke callbacks. Damage
 * flows through the health property, which updates the HUD and triggers death, after which Update
 * reloads the scene; clearing all enemies loads the next level.
 */
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;

public class PlayerScript : MonoBehaviour {
	
	//Weapon related variables
	public int magSize = 21;
	/// <summary>
	/// Damage copied onto each fired bullet's script.
	/// </summary>
	public float weaponDamage = 24f;
	/// <summary>
	/// Rounds per minute; the minimum gap between shots is 60 / gunRPM, so 1000 gives 0.06 s.
	/// </summary>
	public float gunRPM = 1000f;
	
	//playing rotations related variables
	public RotationAxes axes = RotationAxes.MouseXAndY;
	/// <summary>
	/// Current look sensitivities; Update halves them while aiming and restores them from the
	/// baselines saved in Awake.
	/// </summary>
	public float sensitivityX = 15F;
	public float sensitivityY = 15F;
	
	private float originalSensitivityX = 15F;
	private float originalSensitivityY = 15F;
	
	private float originalFOV = 60f;

	public float minimumX = -360F;
	public float maximumX = 360F;
	
	/// <summary>
	/// Pitch limits in degrees; both rotationY and the recoil-adjusted pitch are clamped to this
	/// range.
	/// </summary>
	public float minimumY = -60F;
	public float maximumY = 60F;

	public UnityEngine.UI.Image bloodScreenOverlay;

	private Transform lastDamagerTransform;
	/// <summary>
	/// Seconds since the last hit; starting at 10 keeps the hurt marker and its direction logic
	/// idle until the first damage.
	/// </summary>
	private float timeSinceDamaged = 10.0f;

	/// <summary>
	/// Guards the scene loads in Update so a level change is requested only once.
	/// </summary>
	private bool restartingLevel = false;

	//Used for Recoiling Gun
	private float gunRecoilZ;

	//Gun transforms
	public Vector3 adsLocalGunPosition;

	private float timeSinceLastShot = 0f;

	/// <summary>
	/// Seconds accumulated while health is zero or below; the scene reloads at 2 s.
	/// </summary>
	private float timeDead = 0f;

	private Light muzzleFlashLight;

	public Transform muzzlePoint;

	private bool aimingDownSights = false;
	
	private Collider footSensor;

	public GameObject gunObject;
	private CharacterController controller;
	private GameObject muzzleFlash;
	
	/// <summary>
	/// Furthest the gun may be pushed back along local z behind its target position by repeated
	/// shots.
	/// </summary>
	private float maxRecoil = 1f;
	
	private Animation gunAnimation;

	private AudioSource gunSounds1;
	
	private AudioSource gunSounds2;
	
	/// <summary>
	/// Alternates between the two gun audio sources on each shot.
	/// </summary>
	private bool playFirstAudioSource = true;

	public UnityEngine.UI.Text healthText;

	public UnityEngine.UI.Text ammoText;

	public UnityEngine.UI.Image crosshair;
	
	//Variables holding the original and the new position of the gun's transform
	private Vector3 originalGunPosition;

	private Vector3 originalCamPosition;

	private Vector3 targetGunPosition;
	
	private DesaturateEffect desaturateScript;
	
	/// <summary>
	/// Accumulated pitch in degrees, without recoil.
	/// </summary>
	private float rotationY = 0F;
	
	//Ammo variables
	private int roundsInMagazine;

	private int totalRounds;
	
	private bool gunReloading = false;
	
	//Variables related to mobile controls
	private bool mobile = true; //Used to determine whether mobile controls should be enabled

	/// <summary>
	/// Finger id of the touch that steers the view, or -1 when none is tracked.
	/// </summary>
	private int aimingFingerID;

	/// <summary>
	/// Time.time of the last shot; drives both the fire-rate limit and the spread and recoil reset.
	/// </summary>
	private float timeShotLastBullet = 0f;

	public UnityEngine.UI.Image hurtMarker;

	private float _health;

	private float maxHealth;

	/// <summary>
	/// Current spread in degrees; grows by spreadIncrease per shot up to maxSpread and drops to
	/// minSpread after a pause in firing.
	/// </summary>
	private float spread;
	private float minSpread = 0.2f;
	private float spreadIncrease = 0.15f;
	private float maxSpread = 1.5f;
	private float originalMinSpread = 0.3f;
	private float originalSpreadIncrease = 0.2f;
	
	/// <summary>
	/// Pitch recoil target that grows 0.2 degrees per shot; cameraYToGunRotation eases toward it
	/// and is added to the view pitch.
	/// </summary>
	private float gunRotationYToCamera = 0;

	private float cameraYToGunRotation = 0;

	private float cameraLerpSpeed = 50.0f;
	
	public bool shooting = false;

	/// <summary>
	/// Accumulated yaw from look input; per-shot jitter in gunRotationX is added on top without
	/// being stored here.
	/// </summary>
	private float normalRotationX = 0;
	private float gunRotationX = 0;
	private Vector3 desiredCameraRotation;

	private Vector3 moveDirection;
	
	/// <summary>
	/// Gun's starting local rotation, the base that sway, bob and roll recoil are added to.
	/// </summary>
	private Quaternion def;

	bool Paused;

	/*Footsteps*/
	float timer = 0.0F;
	public bool walking = false;
	
	/*Gravity*/
	float ySpeed = 0;
	
	/*View Bobbing Variables*/
	private float amount = 0.8f;
	/// <summary>
	/// Largest sway angle in degrees on each axis.
	/// </summary>
	private float maxamount = 8.0F;
	/// <summary>
	/// Slerp rate for the gun's rotation toward its sway target.
	/// </summary>
	private float smooth = 15.0F;
	
	private float bobbingSpeed = 20f;
	private float bobbingAmount = 0.25f;
	/// <summary>
	/// Resting view height for bobbing; Awake overwrites it with the starting local y.
	/// </summary>
	private float midpoint = 2.0f;
	
	/// <summary>
	/// Scales walking speed: 0.3 while aiming, 1 otherwise.
	/// </summary>
	private float movementSpeedMultiplier = 1.0f;
    
	/// <summary>
	/// Caches gun components and starting positions and sets health, ammo and spread. gunObject
	/// must have the muzzle light as child 0, the flash as child 1 and at least two AudioSources,
	/// and the parent must carry the CharacterController.
	/// </summary>
	void Awake ()
	{
		restartingLevel = false;
		mobile = true;

		mobile = false;

		maxHealth = 400;

		_health = maxHealth;

		spread = minSpread;

		//Gun attributes gathered and initial position of the gun is stored
		muzzleFlashLight = gunObject.transform.GetChild(0).gameObject.GetComponent<Light>();
		muzzleFlashLight.enabled = false;
		originalGunPosition = transform.InverseTransformPoint(gunObject.transform.position);
		
		targetGunPosition = originalGunPosition;
		
		//Gun attributes gathered
		gunAnimation = gunObject.GetComponent<Animation>();
		AudioSource[] aSources = gunObject.GetComponents<AudioSource>();
		gunSounds1 = aSources[0];
		gunSounds2 = aSources[1];
		
		//Wepon properties set, requires reconfiguring when UI aspects added
		roundsInMagazine = magSize;
		// Reserve holds six full magazines, e.g. 21 * 6 = 126.
		totalRounds = magSize*6;
		
		aimingFingerID = -1;
		
		originalCamPosition = transform.localPosition;
		
		/*Initialize Graphics and their positioning*/
		controller = transform.parent.gameObject.GetComponent<CharacterController> ();
		
		muzzleFlash = gunObject.transform.GetChild(1).gameObject;
		muzzleFlash.SetActive(false);
		
		midpoint = originalCamPosition.y;

		bloodScreenOverlay.GetComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);

		originalMinSpread = 0.2f;
		originalSpreadIncrease = 0.1f;
		maxSpread = 1.0f;

		// These replace the field initialisers: hip-fire spread starts at 0, settles at 0.2 and
		// grows 0.1 per shot up to 1.0.
		spread = 0;
		minSpread = originalMinSpread;
		spreadIncrease = originalSpreadIncrease;

		originalSensitivityX = sensitivityX;

		originalSensitivityY = sensitivityY;
	}

	void Start ()
	{
		def = gunObject.transform.localRotation;
		
		desiredCameraRotation = transform.localEulerAngles;
		
		// Yaw accumulation starts from the initial yaw, so the first look update begins where the
		// object already faces.
		normalRotationX = desiredCameraRotation.y;

		// HUD elements scale with screen width relative to 1920 px, times 2.5; at 1280 px the
		// factor is about 1.67.
		healthText.fontSize = (int)(healthText.fontSize * (Screen.width / 1920.0f) * 2.5f);
		healthText.rectTransform.sizeDelta = healthText.rectTransform.sizeDelta * (Screen.width / 1920.0f) * 2.5f;
		
		ammoText.fontSize = (int)(ammoText.fontSize *  (Screen.width / 1920.0f) * 2.5f);
		ammoText.rectTransform.sizeDelta = ammoText.rectTransform.sizeDelta *  (Screen.width / 1920.0f) * 2.5f;

		hurtMarker.rectTransform.sizeDelta = hurtMarker.rectTransform.sizeDelta *  (Screen.width / 1920.0f) * 2.5f;

		desaturateScript = GetComponent<DesaturateEffect>();
		
		ammoText.text = "" + roundsInMagazine + "/" + totalRounds;
	}
	
	void finishReloadingGun()
	{
		gunReloading = false;
	}
	
	void reloadRoundsInMagazine()
	{
		// Takes what the magazine lacks but no more than the reserve: magSize 21, 5 loaded, 100
		// spare gives min(clamp(100, 0, 16), 100) = 16, leaving 21/84.
		int roundsToReload = Mathf.Min(Mathf.Clamp(totalRounds, 0, magSize - roundsInMagazine), totalRounds);
		
		// An empty magazine with a reserve no larger than one magazine takes the whole reserve,
		// e.g. 10 spare loads 10.
		if (roundsInMagazine == 0)
		{
			if (totalRounds <= magSize)
			{
				roundsToReload = totalRounds;
			}
		}

		roundsInMagazine += roundsToReload;
		totalRounds -= roundsToReload;
		
		ammoText.text = "" + roundsInMagazine + "/" + totalRounds;
	}

	//Function simply reloads the gun
	void reloadWeapon ()
	{
		// gunReloading blocks firing and aiming. Rounds arrive 0.1 s before the clip ends and the
		// flag clears 0.2 s after it; both callbacks are scheduled by method name, so renaming
		// those methods breaks reloading.
		gunReloading = true;
		gunAnimation.Play();
		Invoke("reloadRoundsInMagazine", gunAnimation.clip.length - 0.1f);
		
		Invoke("finishReloadingGun", gunAnimation.clip.length + 0.2f);
	}
	
	/// <summary>
	/// bulletIndex comes from GameManager.GetAvailableBullet and is -1 when no bullet is free. An
	/// empty magazine with spare rounds starts a reload first, which makes the check below return.
	/// </summary>
	public void FireBullet(int bulletIndex)
	{
		if (roundsInMagazine <= 0 && gunReloading == false && totalRounds > 0)
		{
			reloadWeapon();
		}
		
		// No shot when no bullet is free, under 60 / gunRPM seconds have passed (0.06 s at 1000
		// RPM), a reload runs or the magazine is empty.
		if ((bulletIndex == -1 || (Time.time - timeShotLastBullet) < (60f / gunRPM) || gunReloading == true || roundsInMagazine <= 0))
		{
			return;
		}

		GameManager.bulletObject bullet = GameManager.bullets[bulletIndex];

		//If no bullet was available, don't fire...
		if (bulletIndex != -1 && !bullet.inUse)
		{
			shooting = true;
			timeSinceLastShot = 0f;
			
			timeShotLastBullet = Time.time;
			
			//Now, our bullet is going to be used
			bullet.gObject.tag = "PlayerBullet";
			// Tag and layer mark the pooled bullet as fired by the player.
			bullet.gObject.layer = LayerMask.NameToLayer("PlayerBullet");
			
			GameManager.bullets[bulletIndex].inUse = true;
			
			bullet.capsuleCollider.height = 1; //Reset collider height
			
			bullet.bulletScript.damage = weaponDamage;
			bullet.bulletScript.lifetime = 0f;
			bullet.bulletScript.owner = this.gameObject;
			
			//Bullet scale must be reset to 1!
			bullet.gObject.transform.localScale = Vector3.one;

			bullet.particleSystem.Stop();
			
			//Activate bullet object
			bullet.gObject.SetActive(true);
			
			//Reset bullet lifetime...
			GameManager.bullets[bulletIndex].lifetime = 0f;
			
			//Enable Trail
			bullet.trail.enabled = true;
			
			//Enable bullet's collider...
			bullet.capsuleCollider.enabled = true;
			
			//Accept non-ray casting physics!
			bullet.rigidBody.isKinematic = false;
			
			//So now, we need to increase gun's recoil, increment gun base rotation to camera rotation, and add a little bit to gun's bullet spread...
			//Set the gun's recoil
			gunRecoilZ = 5f;
			
			// Each shot widens spread, e.g. hip-fire 0.2 + 0.1 = 0.3 degrees, capped at maxSpread.
			spread = Mathf.Clamp((spread + spreadIncrease), 0f, maxSpread);
			
			//Shift our gun base rotation by a little bit, for the look of recoil
			gunRotationYToCamera += 0.2f;
			
			// Random yaw jitter for this shot; Update adds it to the yaw and zeroes it once firing
			// stops.
			gunRotationX = Random.Range(-0.3f, 0.2f);
			
			//So now, here comes our complicated part; we need to somehow get a direction vector from our spread variables, that's somehow relational to our current gun's rotation
			float spreadInRadians = spread * Mathf.Deg2Rad;
			//Calculate spread
			Vector3 spreadDir = new Vector3(Random.Range(-Mathf.Sin(spreadInRadians), Mathf.Sin(spreadInRadians)), Random.Range(-Mathf.Sin(spreadInRadians), Mathf.Sin(spreadInRadians)), 1f);

			bullet.trailHelper.TrailEnabled = true;

			// Direction is the view's forward with random x and y offsets up to sin(spread); at
			// 0.3 degrees that is about ±0.0052 per unit forward. Speed is 300 units per second.
			bullet.rigidBody.velocity = (transform.rotation * spreadDir) * 300;
			bullet.rigidBody.angularVelocity = Vector3.zero;
			bullet.gObject.transform.rotation = Quaternion.LookRotation(bullet.rigidBody.velocity.normalized);
			// Spawns at the muzzle plus 0.3 of one physics step of travel; with a 0.02 s step that
			// is 300 * 0.02 * 0.3 = 1.8 units ahead.
			bullet.gObject.transform.position = gunObject.transform.TransformPoint(muzzlePoint.localPosition) + bullet.rigidBody.velocity * Time.fixedDeltaTime * 0.3f;

			// A negative trail time is made positive, e.g. -0.2 becomes 0.2.
			if (bullet.trail.time < 0f)
			{
				bullet.trail.time *= -1;
			}

			//Now, we'll handle audios...
			if (playFirstAudioSource == true)
			{
				// Two sources alternate so a new shot doesn't restart the clip still playing on
				// the other; pitch varies by up to 2%.
				gunSounds1.pitch = Random.Range(0.98f, 1.02f);
				//Play our gun's audio
				gunSounds1.Play();
				//Make sure that we play the next audio in the next turn...
				playFirstAudioSource = false;
			}
			else
			{
				gunSounds2.pitch = Random.Range(0.98f, 1.02f);
				//Play our gun's audio
				gunSounds2.Play();
				//Make sure that we play the next audio in the next turn...
				playFirstAudioSource = true;
			}
			
			//Bullet has been fired, now we'll decrement the total bullets from this magazine (not the absolute total, but the maximum magazine value)
			gunObject.transform.localPosition = new Vector3 (targetGunPosition.x + Random.Range(-0.002f, 0.002f), targetGunPosition.y, Mathf.Clamp(gunObject.transform.localPosition.z - 0.03f, targetGunPosition.z - maxRecoil, targetGunPosition.z));
			
			// The gun has moved 0.03 back along local z, within maxRecoil of its target, with
			// slight x jitter; the view now kicks 0.14 to 0.2 units opposite its facing, which
			// Update eases out in x and z.
			transform.localPosition += transform.rotation * Vector3.back * (0.14f + Random.Range(0f, 0.06f));
			
			// Plays a free pooled particle system at the muzzle, aimed along the bullet.
			int particleIndex = GameManager.Instance.GetAvailableParticleSystem();

			if (particleIndex != -1 && !GameManager.particleSystems[particleIndex].inUse)
			{
				GameManager.particleSystemObject pSystem = GameManager.particleSystems[particleIndex];
				pSystem.gObject.transform.position = gunObject.transform.TransformPoint(muzzlePoint.localPosition);
				pSystem.gObject.transform.rotation = bullet.gObject.transform.rotation;
				pSystem.pSystem.Play();
				GameManager.particleSystems[particleIndex].inUse = true;
				GameManager.particleSystems[particleIndex].lifetime = 0f;
			}

			roundsInMagazine -= 1;
			
			muzzleFlashLight.enabled = true;
			
			// Integer Random.Range excludes the upper bound, so this picks 0, 1 or 2 and shows the
			// flash sprite on about one shot in three, at a random roll.
			if (Random.Range(0, 3) == 1)
			{
				muzzleFlash.SetActive(true);
				muzzleFlash.transform.localRotation *= Quaternion.Euler(new Vector3(0, 0, Random.Range(0f, 360f)));
			}
			
			float muzzleFlashScale = Random.Range(0.15f, 0.20f);
			
			muzzleFlash.transform.localScale = new Vector3(muzzleFlashScale, muzzleFlashScale, 0.2f);
			Invoke ("disableMuzzleFlashLight", 0.04f);
			ammoText.text = "" + roundsInMagazine + "/" + totalRounds;
		}
	}
	
	void disableMuzzleFlashLight()
	{
		// Skipped once health is zero or below.
		if (_health > 0)
		{
			muzzleFlashLight.enabled = false;
			muzzleFlash.SetActive(false);
		}
	}
	
	void FixedUpdate()
	{
		// Below half health desaturation rises linearly to 1: at 100 of 400, 1 - clamp(0.25 * 2) =
		// 0.5.
		if (_health / maxHealth < 0.5f)
		{
			desaturateScript.desaturateAmount = 1f - Mathf.Clamp(_health / maxHealth * 2f, 0f, 1f);
		}
	}

	/*Damages the player*/
	public void damagePlayer(float damage, Transform damager)
	{
		// Kept so Update can point the hurt marker toward this transform.
		lastDamagerTransform = damager;
		health -= damage;
	}

	/// <summary>
	/// Any decrease restarts the hurt marker timer, while regeneration only raises the value.
	/// </summary>
	public float health
	{
		set
		{
			if (value < _health)
			{
				//Show the hurt marker
				timeSinceDamaged = 0f;
				hurtMarker.color = new Color(1f, 1f, 1f, 1f);
			}

			_health = value;

			// Shown as a clamped percentage, e.g. 200 of 400 displays 50.
			healthText.text = "" + (int)(Mathf.Clamp(_health / maxHealth * 100,0,100));
			
			if (_health <= 0)
			{
				// GameManager.playerLiving makes death handling run once even if health keeps
				// dropping.
				if (GameManager.playerLiving)
				{
					//Player is dead...
					GameManager.Instance.SetPlayerLiving(false);
					gameObject.AddComponent<BoxCollider>();
					// The object gets its own collider and rigidbody and tips forward at 3 units
					// per second; destroying its children removes the gun and anything else
					// attached.
					gameObject.AddComponent<Rigidbody>().velocity = transform.forward * 3;

					foreach (Transform child in transform)
					{
						Destroy(child.gameObject);
					}
				}
			}
		}

		get
		{
			return _health;
		}
	}

	/// <summary>
	/// Moves in two passes: horizontal x while offsetting z by -position.z, which pins the
	/// controller to z = 0, then vertical only. A descent shallower than the horizontal step is
	/// deepened to |x| + 0.001, e.g. x 0.05 and y -0.02 becomes -0.051.
	/// </summary>
	void SafeMove(Vector3 velocity)
	{
		//Horizontal
		Vector3 res;

		res.x = velocity.x * Time.deltaTime;
		res.y = 0f;
		res.z = -controller.transform.position.z;
		controller.Move(res);
		
		//Vertical
		res.y = velocity.y * Time.deltaTime;

		if (-Mathf.Abs(res.x) < res.y && res.y < 0)
		{
			res.y = -Mathf.Abs(res.x) - 0.001f;
		}
		res.z = 0;
		res.x = 0;
		controller.Move(res);
	}

	/// <summary>
	/// Signed angle in degrees from v1 to v2: Vector2.Angle gives the size, and the 2D cross
	/// product's sign makes it positive when v2 lies counterclockwise of v1, e.g. (1,0) to (0,1)
	/// gives 90.
	/// </summary>
	static float GetAngle(Vector2 v1, Vector2 v2)
	{
		float sign = Mathf.Sign(v1.x * v2.y - v1.y * v2.x);
		return Vector2.Angle(v1, v2) * sign;
	}

	/// <summary>
	/// While alive, runs HUD, regeneration, movement, bobbing, input, look and aiming; after death
	/// counts toward a reload. The level-complete check runs either way.
	/// </summary>
	void Update ()
	{
		if (_health > 0)
		{
			// Overlay alpha grows as health falls, e.g. 300 of 400 gives 0.25.
			bloodScreenOverlay.color = new Color(1f, 1f, 1f, (1f - (_health / maxHealth)));

			timeSinceLastShot += Time.deltaTime;
			timeSinceDamaged += Time.deltaTime;

			if (timeSinceDamaged > 0.5f)
			{
				// The marker stays opaque for 0.5 s after a hit, then fades linearly to zero at
				// 1.5 s.
				hurtMarker.color = new Color(1f, 1f, 1f, Mathf.Clamp(1f - (timeSinceDamaged - 0.5f), 0f, 1f));
			}

			if (timeSinceDamaged < 2)
			{
				//Show an indicator of the direction the player was shot from
				Vector3 directionToEnemy = lastDamagerTransform.position - transform.position;
				// Yaw and enemy direction become 2D vectors with z as the first component, and the
				// negated signed angle between them is the marker's roll.
				float camRotationInRadians = Mathf.Deg2Rad * desiredCameraRotation.y;
				Vector2 camDir = new Vector2(Mathf.Cos(camRotationInRadians), Mathf.Sin(camRotationInRadians));
				float angle1 = GetAngle(camDir, new Vector2(directionToEnemy.z, directionToEnemy.x).normalized);
				hurtMarker.rectTransform.localRotation = Quaternion.Euler(0, 0, -angle1);
			}

			// After 2.5 s without damage health regains 60 per second up to maxHealth, so 200 to
			// 400 takes about 3.3 s; using the property keeps the HUD text current.
			if (timeSinceDamaged >= 2.5f)
			{
				//Give the player health after 2.5 seconds of no damage being taken
				health = Mathf.Clamp(_health + (60f * Time.deltaTime), 0, maxHealth);
			}

			//Player movement
			Vector3 deltaVector = Vector3.zero;
			
			// Forward moves 6 units per second along the yaw, back 3 and strafe 3.6, with sin for
			// x and cos for z; forward or back can combine with a strafe.
			if (Input.GetKey("w") || ((mobile == true) && (CrossPlatformInputManager.GetAxis("Vertical") > 0.2f)))
			{
					float camRotationInRadians =  Mathf.Deg2Rad * desiredCameraRotation.y;
					deltaVector += new Vector3((Mathf.Sin(camRotationInRadians) * 6f), 
				                           0, 
											Mathf.Cos(camRotationInRadians) * 6f);
				
				moveDirection = Vector3.forward;
			}
			else if (Input.GetKey("s") || ((mobile == true) && (CrossPlatformInputManager.GetAxis("Vertical") < -0.2f)))
			{
					float camRotationInRadians =  Mathf.Deg2Rad * (desiredCameraRotation.y + 180.0f);
					deltaVector += new Vector3((Mathf.Sin(camRotationInRadians) * 3f), 
				                           0, 
											Mathf.Cos(camRotationInRadians) * 3f);
				
				moveDirection = Vector3.back;
			}
			
			if (Input.GetKey("a") || ((mobile == true) && (CrossPlatformInputManager.GetAxis("Horizontal") < -0.2f)))
			{
					float camRotationInRadians =  Mathf.Deg2Rad * (desiredCameraRotation.y - 90.0f);
					deltaVector += new Vector3((Mathf.Sin(camRotationInRadians) * 3.6f), 
				                           0, 
											Mathf.Cos(camRotationInRadians) * 3.6f);
				
				moveDirection = Vector3.left;
			}
			else if (Input.GetKey("d") || ((mobile == true) && (CrossPlatformInputManager.GetAxis("Horizontal") > 0.2f)))
			{
					float camRotationInRadians =  Mathf.Deg2Rad * (desiredCameraRotation.y + 90.0f);
					deltaVector += new Vector3((Mathf.Sin(camRotationInRadians) * 3.6f), 
				                           0, 
											Mathf.Cos(camRotationInRadians) * 3.6f);
				
				moveDirection = Vector3.right;
			}

			// Vertical speed restarts from zero whenever the controller is grounded.
			if (controller.isGrounded)
			{
				ySpeed = 0;
			}

			deltaVector = deltaVector * Time.deltaTime;
			deltaVector *= movementSpeedMultiplier;
			
			// ySpeed gains -9.8 * deltaTime per frame and goes in unscaled as this frame's
			// vertical displacement.
			ySpeed += (-9.8f * Time.deltaTime);
			deltaVector.y = ySpeed;
			
			// Horizontal motion eases from last frame's actual displacement toward the requested
			// one at rate deltaTime * 12, smoothing starts and stops.
			Vector3 movement = controller.velocity * Time.deltaTime;

			movement.x = Mathf.Lerp(movement.x, deltaVector.x, Time.deltaTime * 12f);
			movement.y = deltaVector.y;
			movement.z = Mathf.Lerp(movement.z, deltaVector.z, Time.deltaTime * 12f);

			controller.Move(movement);

			float absWave = 0f;

			float waveSlice_gun = 0f;
			
			// Zero requested horizontal motion means standing still: walking clears and the head
			// bob switches off.
			if (deltaVector.x == 0f && deltaVector.z == 0) 
			{
				timer = 0;
				walking = false;
				waveSlice_gun = 0.0f;
			}
			else
			{
				walking = true;
				waveSlice_gun = Mathf.Sin(Time.time * bobbingSpeed);
			}
			
			if (waveSlice_gun != 0f)
			{
				// Height bobs around midpoint by up to bobbingAmount scaled by this frame's
				// movement length, clamped to 1; at rest it eases back at half the rate.
				absWave = waveSlice_gun * bobbingAmount;

				float movementMagnitude = movement.magnitude;
				
				movementMagnitude = Mathf.Clamp(movementMagnitude, 0f, 1f);

				absWave = movementMagnitude * absWave;

				transform.localPosition = Vector3.Lerp(transform.localPosition, new Vector3(transform.localPosition.x, midpoint + absWave, transform.localPosition.z), Time.deltaTime * 10f);
			}
			else
			{
				transform.localPosition = Vector3.Lerp(transform.localPosition, new Vector3(transform.localPosition.x, midpoint, transform.localPosition.z), Time.deltaTime * 5f);
			}
		
			float absWave_gun = 0;
		
			// Gun bob amplitude is 0.01 at rest, 0.03 moving, 0.0005 aiming, with frequencies 6,
			// 18 and 8; aimingDownSights still holds last frame's value here, as it is refreshed
			// further down.
			float bobbingSpeed_gun = 0.01f;
			float bobbingSpeed_gun_rot = 6f;

			if ((deltaVector.x != 0f) || (deltaVector.z != 0))
			{
				bobbingSpeed_gun = 0.03f;
				bobbingSpeed_gun_rot = 18f;
			}
			
			if (aimingDownSights == true)
			{
				bobbingSpeed_gun = 0.0005f;
				bobbingSpeed_gun_rot = 8f;
			}
				
			absWave_gun = Mathf.Sin(Time.time * bobbingSpeed_gun_rot) * bobbingSpeed_gun;
			
			float lerpSpeed_gun = 10f;
			
			if (aimingDownSights == true)
			{
				lerpSpeed_gun = 15f;
			}
			
			gunObject.transform.localPosition = Vector3.Lerp(gunObject.transform.localPosition, new Vector3(targetGunPosition.x, targetGunPosition.y + absWave_gun, targetGunPosition.z), Time.deltaTime * lerpSpeed_gun);
		
			Vector3 temp = this.transform.localPosition;
		
			// Eases x and z back to the starting local position, undoing the shot kickback, while
			// keeping the bobbed height.
			this.transform.localPosition = Vector3.Lerp(temp, originalCamPosition, Time.deltaTime * 15f);
			
			this.transform.localPosition = new Vector3(this.transform.localPosition.x, temp.y, this.transform.localPosition.z);

			if (shooting == true)
				cameraLerpSpeed = 50.0f;
			else
				cameraLerpSpeed = 10.0f;
			
			// Moves cameraYToGunRotation toward gunRotationYToCamera, faster while shooting.
			cameraYToGunRotation = Mathf.Lerp(cameraYToGunRotation, gunRotationYToCamera, Time.deltaTime * cameraLerpSpeed);

			Vector2 lookDelta = Vector2.zero;
			
			if (mobile == true)
			{
					// ShootScript sets GameManager.isShooting while its button is held; it is
					// cleared before firing.
					if (GameManager.isShooting)
					{
						//Shoot...
						GameManager.isShooting = false;
						FireBullet(GameManager.Instance.GetAvailableBullet());
					}
				
				// Forgets the aiming finger once no current touch carries its id.
				bool allFingerEnded = true;
				foreach (Touch currToucher in Input.touches)
				{
					if (currToucher.fingerId == aimingFingerID)
					{
						allFingerEnded = false;
					}
				}
				
				if (allFingerEnded == true)
				{
					aimingFingerID = -1;
				}
			
				if (Input.touchCount > 0)
				{
					if (aimingFingerID == -1)
					{
						//Find the first finger that has started from the right side
						foreach (Touch currentTouch in Input.touches)
						{
							if (currentTouch.phase == TouchPhase.Began)
							{
								// With no aiming finger, a touch beginning on the right half of
								// the screen takes that role.
								if (currentTouch.position.x > Screen.width / 2.0f)
								{
									//This is our aiming finger
									aimingFingerID = currentTouch.fingerId;
								}
							}
						}
					}
					else
					{
					Touch finger = Input.GetTouch(aimingFingerID);
					
					if ((finger.phase == TouchPhase.Ended) || (finger.phase == TouchPhase.Canceled))
					{
						aimingFingerID = -1;
					}
					else
					{
						// Finger movement as a fraction of screen size times 75 and sensitivity,
						// e.g. 96 px on a 1920 px screen at 15 gives 0.05 * 75 * 15 = 56.25
						// degrees.
						lookDelta = new Vector2((finger.deltaPosition.x / Screen.width) * 75 * sensitivityX, (finger.deltaPosition.y / Screen.height) * 75 * sensitivityY);
					}
				}	
			}
		}
		else
		{	
			if (axes == RotationAxes.MouseXAndY)
			{
				lookDelta = new Vector2(Input.GetAxis("Mouse X") * sensitivityX, 
				                             Input.GetAxis("Mouse Y") * sensitivityY);
			}
			else if (axes == RotationAxes.MouseX)
			{
				transform.Rotate(0, Input.GetAxis("Mouse X") * sensitivityX, 0);
			}
			else
			{
				rotationY += Input.GetAxis("Mouse Y") * sensitivityY;
				
				desiredCameraRotation = new Vector3(-rotationY, desiredCameraRotation.y, 0f);
			}
			
			// The left button locks and hides the cursor and tries to fire every frame;
			// FireBullet's rate limit spaces the shots.
			if (Input.GetMouseButton(0))
			{
				Cursor.visible = false;
				Cursor.lockState = CursorLockMode.Locked;
				
				//Shoot...
				GameManager.isShooting = false;
				FireBullet(GameManager.Instance.GetAvailableBullet());
			}
			
			// Aiming is held through GameManager.adsButtonActive, read further down.
			if (Input.GetMouseButton(1))
			{
				Cursor.visible = false;
				Cursor.lockState = CursorLockMode.Locked;
				
				GameManager.adsButtonActive = true;
			}
			else
			{
				GameManager.adsButtonActive = false;
			}
			
			// Reloads only when not already reloading, the magazine isn't full and spare rounds
			// remain.
			if (Input.GetKey("r") && gunReloading == false && roundsInMagazine < magSize && totalRounds > 0)
			{
				//Reload...
				reloadWeapon();
			}
		}
		
		// After 1.5 shot intervals without firing (0.09 s at 1000 RPM) spread returns to minimum,
		// recoil offsets clear and shooting ends.
		if ((Time.time - timeShotLastBullet) > ((60f / gunRPM) * 1.5f))
		{
			spread = minSpread;
			
			gunRotationYToCamera = 0;
			gunRotationX = 0;
			
			shooting = false;
		}
	
		normalRotationX += lookDelta.x;
		
		float rotationX = normalRotationX + gunRotationX;
		
		rotationY += lookDelta.y;

		rotationY = Mathf.Clamp(rotationY, minimumY, maximumY);
		
		// Recoil pitch is added after clamping rotationY and the sum is clamped again, so recoil
		// can't push the view past the limits.
		float finalRotationY = Mathf.Clamp(rotationY + cameraYToGunRotation, minimumY, maximumY);
		
		//Apply/Save our rotation
		desiredCameraRotation = new Vector3(-finalRotationY, rotationX, 0);
		// Eases toward the target at rate deltaTime * 20; pitch is negated, so positive rotationY
		// looks up.
		transform.localRotation = Quaternion.Slerp(transform.localRotation, Quaternion.Euler(desiredCameraRotation), Time.deltaTime * 20f);

		//Recoiling gun's recovery
		gunRecoilZ = Mathf.Lerp(gunRecoilZ, 0f, Time.deltaTime * 15f);
		
		//Applying gun sway...
		float XAmount = lookDelta.x * amount;
		float YAmount = 0f;
		float ZAmount = lookDelta.y * amount;
		
		// Horizontal look sways gun x rotation and vertical look z rotation, 0.8 per unit of look,
		// clamped to ±8, before the decaying roll recoil is added.
		XAmount = Mathf.Clamp(XAmount, -maxamount, maxamount);
		YAmount = Mathf.Clamp(YAmount, -maxamount, maxamount);
		ZAmount = Mathf.Clamp(ZAmount, -maxamount, maxamount);
		
		ZAmount += gunRecoilZ;
		
		//Final Deltas
		//We don't want to lean our gun as much for the weapon bobbing...
		bobbingSpeed_gun = 0.4f;
		// Rotation bob amplitude is 0.4 at rest, 1 moving, 0.05 aiming, with frequencies 3, 9 and
		// 4.
		bobbingSpeed_gun_rot = 3f;
			
		if (deltaVector.x != 0f || deltaVector.z != 0)
		{
			bobbingSpeed_gun = 1f;
			bobbingSpeed_gun_rot = 9f;
		}
		
		if (aimingDownSights == true)
		{
			bobbingSpeed_gun = 0.05f;
			bobbingSpeed_gun_rot = 4f;
		}
			
		YAmount = Mathf.Sin(Time.time * bobbingSpeed_gun_rot) * bobbingSpeed_gun;

		// Offsets apply on top of def rather than the current rotation, so they don't accumulate
		// between frames.
		Quaternion target = Quaternion.Euler(new Vector3 (def.eulerAngles.x + XAmount, def.eulerAngles.y + YAmount, def.eulerAngles.z + ZAmount));
		//Check if we're aiming down sights or not...

		gunObject.transform.localRotation = Quaternion.Slerp (gunObject.transform.localRotation, target, Time.deltaTime * smooth);
		
		// Aiming follows the button flag but is cancelled during a reload.
		aimingDownSights = GameManager.adsButtonActive;
		
		if (gunReloading == true)
		{
			aimingDownSights = false;
		}
		
		//Apply/Un-apply FOV/Weapon properties according to aim status
		if (aimingDownSights == true)
		{
			// Aiming halves sensitivity, moves the gun to adsLocalGunPosition, slows walking to
			// 30%, tightens spread to 0.05, hides the crosshair and eases field of view toward 40.
			sensitivityX = originalSensitivityX * 0.5f;
			sensitivityY = originalSensitivityY * 0.5f;
			
			targetGunPosition = adsLocalGunPosition;
			
			movementSpeedMultiplier = 0.3f;
			
			//Reduce the spread of bullets that are fired...
			minSpread = 0.05f;
			spreadIncrease = 0.05f;
			
			crosshair.color = new Color(1f, 1f, 1f, 0f);
			
			Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView, 40f, Time.deltaTime * 12f);
		}
		else
		{
			// Hip-fire restores baseline sensitivity, gun position, speed, spread and crosshair,
			// and eases field of view back to 60.
			sensitivityX = originalSensitivityX;
			sensitivityY = originalSensitivityY;
			
			targetGunPosition = originalGunPosition;
			
			movementSpeedMultiplier = 1f;
			
			//Restore the spread of bullets that are fired...
			minSpread = originalMinSpread;
			spreadIncrease = originalSpreadIncrease;
			
			crosshair.color = new Color(1f, 1f, 1f, 1f);
			Camera.main.fieldOfView = Mathf.Lerp(Camera.main.fieldOfView, originalFOV, Time.deltaTime * 12f);
		}
		}
		else
		{
			// While dead, the current scene reloads once 2 s have passed.
			timeDead += Time.deltaTime;
			if (timeDead >= 2f && !restartingLevel)
			{
				restartingLevel = true;

				System.GC.Collect();
				Resources.UnloadUnusedAssets();
				Application.LoadLevel(Application.loadedLevel);
			}
		}


		// Once kills reach the level's enemy count the next scene loads, wrapping after the last,
		// e.g. index 2 of 3 scenes goes to 0.
		if (GameManager.numEnemiesKilled >= GameManager.numEnemiesInLevel && !restartingLevel)
		{
			restartingLevel = true;
			

			System.GC.Collect();
			Resources.UnloadUnusedAssets();
			int levelToLoad = Application.loadedLevel + 1;
			if (levelToLoad >= Application.levelCount)
			{
				levelToLoad = 0;
			}
			Application.LoadLevel(levelToLoad);
		}
	}

	/// <summary>
	/// Desktop look modes: both axes feed lookDelta, MouseX rotates the transform directly, MouseY
	/// only changes pitch.
	/// </summary>
	public enum RotationAxes
	{
		MouseXAndY = 0,
		MouseX = 1,
		MouseY = 2
	}
}
