using UnityEngine;
using UnityEngine.UI;

using RootMotion.FinalIK;

public class EnemyScript : MonoBehaviour {

	public enum AIGunAction {
		NotShootingPlayer = 0,
		ShootingPlayer    = 1
	}

	public enum AIMoveAction {
		Idle                = 0,
		Guarding            = 1,
		MovingToPlayer      = 2,
		RunningAwayToGuard  = 3
	}

	public enum AnimatorState {
		Walk      = 0,
		Idle      = 1,
		Run       = 2,
		IdleShoot = 3,
		AimWalk   = 4
	}

	public enum WeaponType {
		AK47 		= 0,
		SPAS12      = 1,
		SniperRifle = 2,
	}

	private bool moveGun = true;

	public WeaponType weaponEquipped;
	public LayerMask aimRaycastMask;

	public bool followPlayer    = true;

	public GameObject     gunPrefab;

	public AudioClip deathSound1;
	public AudioClip deathSound2;
	public AudioClip deathSound3;
	private GameObject muzzleFlash;
	private Vector3    rightHandPosition;
	private Quaternion rightHandRotation;
	private Vector3    defaultGunPosition;  
	private Quaternion defaultGunRotation;
	private AnimatorState animState;
	private int currentAnimationStateHash;
	private Vector3 lastHitBulletVelocity;
	private bool justKilled;
	private float soundInterest;
	private LineRenderer laserSight;
	private Vector3 muzzlePoint;
	private Image overheadSymbol;

	public float weaponDamage   = 24.0f;
	float timeSinceAimingAtPlayer = 20;
	
	private float timeSinceHurt;
	private float hurtAddAngle;
	private float _health;
	private float maxHealth;
	private float maxInterest = 3;
	private float gunRPM = 600;

	private float weaponSpread;

	public Transform[] patrolWaypoints;
	int waypointIndex;

	private float distanceToPlayer;
	private float timeSinceLastDistanceCheck;
	private AIGunAction currentGunAction;
	public AIMoveAction currentMoveAction;
	private bool crouching;

	public Vector3 lastSeenPlayerPosition;
	private bool lookingAtPlayer;
	float timeNotLookingAtPlayer;
	float timeLookingAtPlayer;
	float timeInCurrentGunAction;
	float timeSinceLastSoundCheck;
	private Collider playerCollider;

	private FullBodyBipedIK bipedIK;
	private LookAtIK lookIK;
	public Transform headTransform;
	public Transform spineTransform;

	private Collider[] colliders;
	private Collider componentCollider;
	private Rigidbody[] rigidbodies;
	private Rigidbody componentRigidbody;
	private GameObject playerObject;
	
	private Animator bodyAnimator;
	private ParticleSystem bloodSystem;
	public bool spottedPlayer;

	private GameObject gunObject;
	NavMeshAgent agent;
	private bool tryingToAimToPlayer;
	Vector3 originalGunPosition;
	float originalAnimatorSpeed = 1.0f;
	private AudioSource gunSounds1;
	private AudioSource gunSounds2;
	private bool playFirstAudioSource    = true;
	private float originalAgentSpeed;
	private SkinnedMeshRenderer smRenderer;
	private float timeSinceLastShot;
	private float shootDelay;
	private float muzzleVelocity         = 500.0f;
	float timeSinceLastAimCheck;
	float timeDead;

	bool aimingAtPlayer;
	bool hasRagdoll;
	bool shooting;
	bool firstUpdate;

	Vector3 gunRotationmodifier;
	Quaternion gunRotationQuatModifier;

	void Awake () {
		health = 100.0f;
		maxHealth           = _health;
		maxInterest         = 3.0f;
		distanceToPlayer    = 99999;
		bipedIK             = GetComponent<FullBodyBipedIK>();
		lookIK              = GetComponent<LookAtIK>();
		rightHandPosition   = Vector3.zero;
		rightHandRotation   = Quaternion.identity;
		if (weaponEquipped == WeaponType.AK47) {
			gunRotationmodifier    = Vector3.left;
			gunRotationQuatModifier = Quaternion.Euler(0,-90,0);
			muzzlePoint         = new Vector3(-1.261f,-0.055f,0);
			muzzleVelocity      = 300;
			gunRPM              = 600.0f;
			gunObject           = Instantiate(gunPrefab);
			gunObject.transform.SetParent    (bipedIK.references.spine[1]);
			defaultGunPosition  = new Vector3(-0.12f,0.88f,0.72f);
			defaultGunRotation  = Quaternion.Euler(0,90,0);
			weaponSpread        = 0.3f;
			rightHandPosition   = new Vector3(0.169f,-0.045f,0.856f);
			rightHandRotation   = Quaternion.Euler(62.29f,140.29f,189.96f);
        }
		else if (weaponEquipped == WeaponType.SPAS12) {
			gunRotationmodifier    = Vector3.forward;
			gunRotationQuatModifier = Quaternion.Euler( 0, 180, 0 );
			muzzlePoint         = new Vector3(-0.006f,0.272f,2.422f);
			muzzleVelocity      = -300.0f;
			gunRPM              = 92.0f;
			weaponDamage        = 12.0f;
			gunObject           = Instantiate(gunPrefab);
			gunObject.transform.SetParent    (bipedIK.references.spine[1]);
			defaultGunPosition  = new Vector3(-0.307f,0.818f,0.612f);
			defaultGunRotation  = Quaternion.Euler(0,0,0);
			weaponSpread        = 2.5f;
			rightHandPosition   = new Vector3(0.494f,  -0.135f,0.556f);
			rightHandRotation   = Quaternion.Euler(343.6604f,236.4745f,257.9479f);
		}
		else if (weaponEquipped == WeaponType.SniperRifle) {
			gunRotationmodifier    = Vector3.back;
			gunRotationQuatModifier = Quaternion.Euler(0, 0, 0);
			muzzlePoint         = new Vector3(0,0.067f,-1.109f);
			muzzleVelocity      = -300.0f;
			gunRPM              = 60.0f;
			weaponDamage        = 100.0f;
			gunObject           = Instantiate(gunPrefab);
			gunObject.transform.SetParent    (bipedIK.references.spine[1]);
			defaultGunPosition  = new Vector3(-0.05f,0.88f,0.77f);
			defaultGunRotation  = Quaternion.Euler(0,-180,0);
			weaponSpread        = 0;
			laserSight          = gunObject.GetComponent<LineRenderer>();
			rightHandPosition   = new Vector3(0.407f,0.02f,0.247f);
			rightHandRotation   = Quaternion.Euler(2.165f,79.77f,113.89f);
		}
		gunObject.transform.localPosition = defaultGunPosition;
		gunObject.transform.localRotation = defaultGunRotation;
		rigidbodies             = GetComponentsInChildren<Rigidbody>();
		foreach(Rigidbody r in rigidbodies) {
			r.isKinematic = true;
		}
		
		muzzleFlash             = gunObject.transform.GetChild(2).gameObject;
		bodyAnimator            = GetComponent<Animator>();
		bodyAnimator.Play("Walk");
		bloodSystem             = transform.GetChild(0).GetComponent<ParticleSystem>();
		animState               = AnimatorState.Walk;
		originalGunPosition     = gunObject.transform.localPosition;
		shootDelay              = 60.0f / gunRPM;
		AudioSource[] gunSounds = gunObject.GetComponents<AudioSource> ();
		gunSounds1              = gunSounds[0];
		gunSounds2              = gunSounds[1];

		agent                   = GetComponent<NavMeshAgent>();
		if (currentMoveAction == AIMoveAction.Guarding) {
		    agent.SetDestination        (patrolWaypoints[0].position);
		}
		originalAgentSpeed      = agent.speed;

		bipedIK.solver.leftHandEffector.target   = gunObject.transform.GetChild(0);
		bipedIK.solver.rightHandEffector.target  = gunObject.transform.GetChild(1);
		
		timeSinceLastDistanceCheck = 0.0f;

		currentGunAction        = AIGunAction.NotShootingPlayer;
		
		crouching               = false;
		bodyAnimator.SetFloat( Animator.StringToHash("Speed"), agent.speed);
		bodyAnimator.SetBool(  Animator.StringToHash("Shooting"), false);
		bodyAnimator.SetBool(  Animator.StringToHash("Crouching"), false);
		bodyAnimator.SetBool(  Animator.StringToHash("Aiming"), false);
		currentAnimationStateHash = bodyAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash;
	}

	void Start () {
		GameManager.numEnemiesInLevel++;
		playerCollider          = GameManager.playerColliderGlobal;
		playerObject            = playerCollider.gameObject;
		colliders               = GetComponentsInChildren<Collider>();
		foreach(Collider c in colliders) {
			if (!c.gameObject.name.Contains("Gun")){
				c.gameObject.layer = LayerMask.NameToLayer("Enemy"); 
				c.gameObject.tag = "Enemy";
			}
		}
        gunObject.GetComponent<BoxCollider>().enabled	= false;

		GameManager.Instance.SetEnemyInPool(gameObject);
						
		lookIK.solver.target    = playerCollider.transform;
		gunObject.transform.localRotation = Quaternion.Euler(9, 252, 298) * gunRotationQuatModifier;

		defaultGunRotation      = Quaternion.Euler(9,252,298);

		muzzleFlash.SetActive(false);
	}

	public bool damagePerson (float damage, Vector3 hitPoint, Vector3 velocity) {
		if(health <= 0) 
			return false;
		
		lastHitBulletVelocity = velocity;
		bloodSystem.gameObject.transform.position = hitPoint;
		bloodSystem.Stop();
		bloodSystem.Clear();
		bloodSystem.time = 0;
		bloodSystem.Play();


		lastSeenPlayerPosition = playerCollider.transform.position;
		spotPlayer();
		health -= damage;

		return true;
	}

	public float health {
		get
		{
			return _health;
		}
		set
		{
			if (value < _health) {
				timeSinceHurt   = 0;
				hurtAddAngle    = 60;
				if (value / maxHealth <= 0.5f) {
					lookIK.enabled            = false;
					agent.updateRotation = true;
					agent.updatePosition = true;
					currentMoveAction    = AIMoveAction.RunningAwayToGuard;
					currentGunAction     = AIGunAction.NotShootingPlayer;
					agent.speed          = 3.5f;
				}
			}

			if (value <= 0 && _health > 0)
			{
				GameManager.Instance.addSound(transform.position, .25f, gameObject);
				GameManager.numEnemiesKilled++;
				GameManager.Instance.enemyKilled();
				if (weaponEquipped == WeaponType.SniperRifle) {
					laserSight.enabled = false;
				}
				bipedIK.enabled           	= false;
				lookIK.enabled            	= false;

				AudioClip deathSound = gunSounds1.clip;
				int randomInt = Random.Range(0,3);
				switch (randomInt) {
				case 0:
					deathSound = deathSound1;
					break;
				case 1:
					deathSound = deathSound2;
					break;
				case 2:
					deathSound = deathSound3;                    
					break;
				}

				gunSounds1.clip = deathSound;
				gunSounds1.priority = 1;
				gunSounds1.Play();
				bodyAnimator.enabled		= false;
				foreach(Collider c in colliders) {
					if (!c.gameObject.name.Contains("Gun")){
						c.gameObject.layer = LayerMask.NameToLayer("EnemyRagdoll");
					}
				}
				foreach(Rigidbody r in rigidbodies) {
					r.isKinematic = false;
				}
				agent.enabled 				= false;
				gunObject.GetComponent<BoxCollider>().enabled	= true;
				justKilled = true;
			}
			_health = value;
		}
	}

	void disableMuzzleFlash() {
		muzzleFlash.SetActive(false);
	}

	public void spotPlayer () {
		spottedPlayer        = true;
		lookIK.enabled       = true;
		agent.updateRotation = false;	
		agent.updatePosition = true;
		currentMoveAction    = AIMoveAction.MovingToPlayer;
		timeNotLookingAtPlayer = 0;
	}

	void unSpotPlayer () {
		spottedPlayer        = false;
		lookIK.enabled       = false;
		agent.updateRotation = true;
		agent.updatePosition = true;
		currentMoveAction    = AIMoveAction.Guarding;
		currentGunAction     = AIGunAction.NotShootingPlayer;
		agent.speed          = originalAgentSpeed;
	}

	bool isLookingAtPlayer() {
		RaycastHit hit;
		Vector3 pos              = headTransform.position;
		Vector3 dirToPlayer      = (playerObject.transform.position - headTransform.position).normalized;
		float distanceToPlayer   = (playerObject.transform.position - headTransform.position).magnitude;
		float angle              = Vector3.Angle (dirToPlayer, transform.forward);
		float lookConeAngle = 45;

		if (distanceToPlayer < 8) {
			lookConeAngle = 90;
		}
		else if (distanceToPlayer > 100) {
			return false;
		}

		

		if (angle < lookConeAngle)
		{
			if(Physics.Raycast(pos, dirToPlayer, out hit, 500, aimRaycastMask))
			{
				if(hit.collider.gameObject.tag == "Player") {
					float minLookTime = 0;
					if (distanceToPlayer > 15) {
						minLookTime = distanceToPlayer / 20;
					}
					if (timeLookingAtPlayer >= minLookTime){
						lastSeenPlayerPosition      = playerCollider.transform.position;
						if (!spottedPlayer)
						{
							spotPlayer();
						}
						EnemyScript closestEnemy = GameManager.Instance.findClosestEnemyInRange(transform.position, 20);
						if (closestEnemy != null)
						{
							closestEnemy.lastSeenPlayerPosition = lastSeenPlayerPosition;
							if (!closestEnemy.spottedPlayer)
							{
								closestEnemy.spotPlayer();
							}
						}
					}	
					return true;
				}
			}
		}

		return false;
	}

	bool isAimingAtPlayer() {
		RaycastHit hit;
		Vector3 dirToPlayer = (playerObject.transform.position - gunObject.transform.position).normalized;
		Vector3 pos = gunObject.transform.position;
		float angle = Vector3.Angle (dirToPlayer, gunObject.transform.rotation * gunRotationmodifier);
		float aimConeAngle = 10;
		
		if (angle < aimConeAngle) {
			if(Physics.Raycast(pos, dirToPlayer, out hit, 500, aimRaycastMask)){
				if(hit.collider.gameObject.tag == "Player") {
					return true;
				}
			}
		}
		return false;
	}

	void soundCheck () {

		if (GameManager.playerScript.shooting && distanceToPlayer < 35 || GameManager.playerScript.walking && distanceToPlayer <= 5)
		{
			lastSeenPlayerPosition  = playerObject.transform.position;
			currentMoveAction       = AIMoveAction.MovingToPlayer;
			soundInterest           = maxInterest;
			maxInterest            += 0.4f;
		}

		Vector3 enemySound = GameManager.Instance.isSoundInRange (transform.position, 30, gameObject);
		if (enemySound != Vector3.zero && !spottedPlayer) {
			lastSeenPlayerPosition = enemySound;
		}


	}

	void showLaser () {
		if (weaponEquipped == WeaponType.SniperRifle)
		{
            RaycastHit hit;
            Vector3 dir = gunObject.transform.rotation * gunRotationmodifier;
            Vector3 pos = gunObject.transform.TransformPoint (muzzlePoint);
            Vector3 endPos = pos + dir * 1000;
            if(Physics.Raycast(pos, dir, out hit, 500, aimRaycastMask)){
                endPos = hit.point;
            }
            laserSight.SetPosition(0, pos);
            laserSight.SetPosition(1, endPos);
        }
	}

	public bool FireBullet(int bulletIndex)
	{
		bool fired = true;
		bool didOneShoot = false;

		int numBullets = 1;
		if (weaponEquipped == WeaponType.SPAS12) {
			numBullets = 10;
		}

		for (int i=0; i < numBullets; i++) {
			if (fired) {
				fired = false;
				if(bulletIndex == -1 || timeSinceLastShot < shootDelay) {
					return false;
				}
			}
			else {
				bulletIndex = GameManager.Instance.GetAvailableBullet();
			}

			if (bulletIndex == -1) {
				continue;
			}
			GameManager.bulletObject  myBulletObject = GameManager.bullets[bulletIndex];
			if(bulletIndex != -1 && !myBulletObject.inUse) {
				didOneShoot = true;
				GameManager.bullets[bulletIndex].inUse     = true;
				myBulletObject.gObject.transform.localScale = Vector3.one;
				myBulletObject.bulletScript.damage    = weaponDamage;
				myBulletObject.gObject.tag            = "EnemyBullet";
				myBulletObject.gObject.layer          = LayerMask.NameToLayer("EnemyBullet");
				myBulletObject.bulletScript.owner     = gameObject;
				myBulletObject.particleSystem.Stop();
				myBulletObject.gObject.SetActive      (true);
				GameManager.bullets[bulletIndex].lifetime          = 0;
				myBulletObject.trail.enabled          = true;
				myBulletObject.capsuleCollider.enabled    = true;
				myBulletObject.rigidBody.isKinematic  = false;

				float spreadRad = weaponSpread * Mathf.Deg2Rad;

				Vector3 randomDirection = new Vector3(Random.Range(-Mathf.Sin(spreadRad),Mathf.Sin(spreadRad)),Random.Range(-Mathf.Sin(spreadRad),Mathf.Sin(spreadRad)),1);

				myBulletObject.trailHelper.TrailEnabled = true;
				myBulletObject.rigidBody.velocity               = gunObject.transform.rotation * gunRotationQuatModifier * randomDirection * muzzleVelocity;
				myBulletObject.rigidBody.angularVelocity        = Vector3.zero;
				myBulletObject.gObject.transform.rotation      = Quaternion.LookRotation(myBulletObject.rigidBody.velocity.normalized);
				myBulletObject.gObject.transform.position      = gunObject.transform.position + myBulletObject.rigidBody.velocity * Time.fixedDeltaTime * 0.3f;
				if (myBulletObject.trail.time < 0) {
					myBulletObject.trail.time *= -1;
				}
			}
		}

		GameManager.Instance.addSound(transform.position, .25f, gameObject);
	

		if (!didOneShoot) {
			return false;
		}
		
		timeSinceLastShot    = 0;
		shootDelay           = 60.0f / gunRPM;
		shooting = true;
		if(playFirstAudioSource) {
			gunSounds1.pitch = Random.Range(0.98f, 1.02f);
			gunSounds1.Play();
			playFirstAudioSource  = false;
		}
		else {
			gunSounds2.pitch = Random.Range(0.98f, 1.02f);
			gunSounds2.Play();
			playFirstAudioSource  = true;
		}
		gunObject.transform.localPosition = new Vector3(originalGunPosition.x, originalGunPosition.y, originalGunPosition.z - 0.25f);

		muzzleFlash.SetActive(true);
		Invoke("disableMuzzleFlash", 0.04f);
		return true;
	}

	void LateUpdate()
	{
		if (_health > 0 && timeSinceHurt <= 0.5f)
		{
			hurtAddAngle -= Time.deltaTime * 120.0f;
			spineTransform.localEulerAngles += new Vector3(0, hurtAddAngle, 0);
		}
	}

	void FixedUpdate () {
		if(_health > 0) {			
			if (weaponEquipped == WeaponType.SniperRifle) {
				showLaser ();
			}
		}
	}

	void animationStateChanged () {
		AnimatorStateInfo animationState = bodyAnimator.GetCurrentAnimatorStateInfo(0);
		if (animationState.IsName("Run") || animationState.IsName("Idle")) {
			moveGun = false;
			gunObject.transform.SetParent    (bipedIK.references.rightHand);
			gunObject.transform.localRotation = rightHandRotation;
			gunObject.transform.localPosition = rightHandPosition;
			bipedIK.solver.rightHandEffector.positionWeight     = 0.0f;
			bipedIK.solver.rightHandEffector.rotationWeight     = 0.0f;
			if (animationState.IsName("Run")) {
				animState = AnimatorState.Run;
			}
			else if (animationState.IsName("Idle")) {
				animState = AnimatorState.Idle;
			}
		}
		else if (animationState.IsName("Walk") || animationState.IsName("IdleShoot") || animationState.IsName("AimWalk")) {
			moveGun = true;
			gunObject.transform.SetParent    (bipedIK.references.spine[1]);
			gunObject.transform.localPosition = defaultGunPosition;
			gunObject.transform.localRotation = defaultGunRotation * gunRotationQuatModifier;

			bipedIK.solver.rightHandEffector.positionWeight     = 1.0f;
			bipedIK.solver.rightHandEffector.rotationWeight     = 1.0f;
			if (animationState.IsName("Walk")) {
				animState = AnimatorState.Walk;
			}
			else if (animationState.IsName("IdleShoot")) {
				animState = AnimatorState.IdleShoot;
			}
			else if (animationState.IsName("AimWalk")) {
				animState = AnimatorState.AimWalk;
			}
		}	
		originalGunPosition = gunObject.transform.localPosition;
	}

	void Update () {
		if (!firstUpdate) {
			firstUpdate = true;
			lookIK.enabled = false;
		}

		timeSinceHurt             += Time.deltaTime;
		timeSinceLastDistanceCheck += Time.deltaTime;
		timeSinceLastSoundCheck   += Time.deltaTime;
		timeSinceAimingAtPlayer   += Time.deltaTime;
		if(_health > 0) {
			timeSinceLastShot += Time.deltaTime;
			timeInCurrentGunAction += Time.deltaTime;
			
			gunObject.transform.localPosition = Vector3.Lerp(gunObject.transform.localPosition, originalGunPosition, Time.deltaTime * 20);
			if(soundInterest > 0) {
				soundInterest = Mathf.Max(soundInterest - Time.deltaTime, 0);
				if(soundInterest <= 0)
					currentMoveAction  = AIMoveAction.Guarding;
			}
			
			/* Movement and aiming logic per frame */
	
			if (timeSinceLastDistanceCheck >= 0.5f){
				distanceToPlayer = (transform.position - playerCollider.transform.position).magnitude;
			}

			if(timeSinceLastSoundCheck >= 0.2f)
			{
				timeSinceLastSoundCheck = 0.0f;
				soundCheck();
			}			

			if (timeSinceLastAimCheck >= 0.4f) {
				timeSinceLastAimCheck = 0;
				
				if (spottedPlayer) {
					aimingAtPlayer = isAimingAtPlayer();
					if (aimingAtPlayer) {
						timeSinceAimingAtPlayer = 0;
					}
				}
				else {
					aimingAtPlayer  = false;
				}
				
				lookingAtPlayer = isLookingAtPlayer();
				if (lookingAtPlayer) {
					timeLookingAtPlayer += 0.4f;
					timeNotLookingAtPlayer = 0f;
				}
				else {
					timeLookingAtPlayer = 0f;
					timeNotLookingAtPlayer += 0.4f;
				}


				if(currentMoveAction == AIMoveAction.MovingToPlayer) {
					if (followPlayer) {
						agent.SetDestination(lastSeenPlayerPosition);
					}
				
				}
				else if (currentMoveAction == AIMoveAction.Guarding || currentMoveAction == AIMoveAction.RunningAwayToGuard) {
					agent.stoppingDistance = 0.5f;
					if (currentMoveAction == AIMoveAction.RunningAwayToGuard) {
						agent.speed = 3.5f;
					}
					else {
						agent.speed          = originalAgentSpeed;
					}
					if (agent.remainingDistance <= agent.stoppingDistance) {
						if (currentMoveAction == AIMoveAction.RunningAwayToGuard) {
							currentMoveAction = AIMoveAction.Guarding;
							unSpotPlayer();
						}
						waypointIndex++;
						if (waypointIndex >= patrolWaypoints.Length) {
							waypointIndex = 0;
						}			
					}
					agent.SetDestination(patrolWaypoints[waypointIndex].position);
				}
			}

			if (currentMoveAction == AIMoveAction.MovingToPlayer) {
				agent.stoppingDistance = 5.0f;
				if (agent.remainingDistance > 12 || !lookingAtPlayer) {
					agent.speed          = 3.5f;
					int randomInt       = Random.Range(0, 15);
					if (randomInt == 1 && timeInCurrentGunAction > .75f) {
						if (currentGunAction == AIGunAction.ShootingPlayer && Random.Range(0,4) == 1) {
							currentGunAction = AIGunAction.NotShootingPlayer;
							timeInCurrentGunAction = 0;
						}
						else {
							currentGunAction = AIGunAction.ShootingPlayer;
							timeInCurrentGunAction = 0;
						}
					}
					if (timeSinceHurt < 1.5f && currentGunAction ==  AIGunAction.NotShootingPlayer) {
						currentGunAction = AIGunAction.ShootingPlayer;
						timeInCurrentGunAction = 0;
					}


				}
				else {
					agent.speed = originalAgentSpeed;
					currentGunAction = AIGunAction.ShootingPlayer;
				}
				if (agent.remainingDistance <= agent.stoppingDistance && timeNotLookingAtPlayer > 3 && spottedPlayer) {
					unSpotPlayer();
				}
			}
			
			if(agent.speed > originalAgentSpeed) tryingToAimToPlayer = false;
			
			if(distanceToPlayer < 250 && spottedPlayer) {
				if ((aimingAtPlayer || timeSinceAimingAtPlayer < 1.5f)) {
					tryingToAimToPlayer = true;
					if (FireBullet(GameManager.Instance.GetAvailableBullet()) &&  Random.Range(0, 70) == 0) {
						shootDelay += Random.Range(0.1f, 1);
					}
				}
			}
			
			if(currentGunAction == AIGunAction.ShootingPlayer) {
				tryingToAimToPlayer = true;
				if (timeInCurrentGunAction > 2 && !aimingAtPlayer) {
					currentGunAction = AIGunAction.NotShootingPlayer;
					timeInCurrentGunAction = 0;
				}
			}
			else {
				tryingToAimToPlayer = false;
			}
			
			if (currentMoveAction == AIMoveAction.Idle) {
				agent.speed = 0.0f;
			}

			timeSinceLastAimCheck += Time.deltaTime;
			
			if (timeSinceLastShot >= 60.0f / gunRPM * 1.5f) {
				shooting = false;
			}
			
			if (shooting) {
				tryingToAimToPlayer = true;
			}
						
			if (tryingToAimToPlayer && lookingAtPlayer) {
				agent.speed = (originalAgentSpeed/ 2);
				agent.updateRotation = false;
				Vector3 dirFromPlayer =  gunObject.transform.position - GameManager.playerColliderGlobal.gameObject.transform.position;
				Vector3 dirToPlayerFlat = new Vector3( -dirFromPlayer.x, 0,
                    -dirFromPlayer.z );

                if (dirToPlayerFlat.x != 0 && dirToPlayerFlat.z != 0) {
                    transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation( dirToPlayerFlat ), Time.deltaTime * 5);
                }

				float lookPosVal = lookIK.solver.IKPositionWeight;
				if (lookPosVal != 1f) {
					lookIK.solver.IKPositionWeight = Mathf.Lerp(lookPosVal, 1,  Time.deltaTime * 2);
				}

				if (lookPosVal > 0.9f) {
					lookIK.solver.IKPositionWeight = 1f;
				}
				if (moveGun) {
					gunObject.transform.rotation = Quaternion.Lerp(gunObject.transform.rotation, Quaternion.LookRotation(dirFromPlayer) * gunRotationQuatModifier, Time.deltaTime *22);
				}


			}
			else {
				agent.updateRotation = true;
				float lookPosVal = lookIK.solver.IKPositionWeight;
				if (lookPosVal != 0) {
					lookIK.solver.IKPositionWeight = Mathf.Lerp(lookPosVal, 0,  Time.deltaTime * 2);
				}

				if (lookPosVal < 0.1f) {
					lookIK.solver.IKPositionWeight = 0f;
				}
				if (moveGun) {
					gunObject.transform.localRotation = Quaternion.Slerp(gunObject.transform.localRotation, ( Quaternion.Euler(9,252,298) * gunRotationQuatModifier), Time.deltaTime * 12);
				}
			}
			if (bodyAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash != currentAnimationStateHash) {
				currentAnimationStateHash = bodyAnimator.GetCurrentAnimatorStateInfo(0).fullPathHash;
				animationStateChanged();
			}

			float velocity = agent.velocity.magnitude;
			if (animState == AnimatorState.Walk && velocity < originalAgentSpeed && !bodyAnimator.IsInTransition(0)) {
				bodyAnimator.speed = (agent.speed / originalAgentSpeed) * originalAnimatorSpeed;
			}
			else {
				bodyAnimator.speed = originalAnimatorSpeed;
			}
			bodyAnimator.SetFloat         ("Speed", velocity);
			bodyAnimator.SetBool          ("Shooting", shooting);
			bodyAnimator.SetBool          ("Aiming", tryingToAimToPlayer);
			if (weaponEquipped == WeaponType.SniperRifle) {
				laserSight.SetPosition(0, gunObject.transform.TransformPoint (muzzlePoint));
			}
		}
		else {
			timeDead += Time.deltaTime;
			if(justKilled) {
				justKilled = false;
			}
			if(!hasRagdoll && timeDead >= 20) {
				hasRagdoll = true;
				Destroy(gameObject);
			}
		}
	}
}
