/*
 * Drives one pooled bullet. On a hit it uses its own tag to pick which side it damages, applies
 * the damage, and sets a flag. Update then returns the GameManager.bullets slot at indexInPool to
 * the pool and moves the bullet to the contact point. The hurtEnemy flag limits each pool use to
 * one damage hit. FixedUpdate stretches the collider to cover the distance travelled in each
 * physics step.
 */
using UnityEngine;

public class BulletScript : MonoBehaviour {

	public int indexInPool;
	public float lifetime, damage;
	public GameObject owner;

	private ContactPoint lastContactPoint;
	private Vector3 lastNormal;
	private GameObject lastHitGameObject;
	private bool toDestroy, hurtEnemy;

	private Transform componentTransform;
	private CapsuleCollider capsuleCollider;
	private Rigidbody body;

	// Use this for initialization
	void Awake () {
		componentTransform = transform;
		capsuleCollider = GetComponent<CapsuleCollider>();
		body = GetComponent<Rigidbody>();
	}

	void OnCollisionEnter(Collision col){
		string typeOfObjectToHurt, otherObjectTypeIgnore;
		bool isPlayerBullet = false;
		//if this bullet was fired by the PLAYER
		if (gameObject.tag == "PlayerBullet") {
			otherObjectTypeIgnore = "Player";
			typeOfObjectToHurt = "Enemy";
			isPlayerBullet = true;
		} else {
			//if bullet was fired by the ENEMY
			otherObjectTypeIgnore = "Enemy";
			typeOfObjectToHurt = "Player";
		}
		// Only the first contact of the collision is used for the hit point and the resting
		// normal.
		ContactPoint contactPoint = col.contacts [0];
		Vector3 contactPointLocation = contactPoint.point;
		// Contacts with the otherObjectTypeIgnore tag, or with any bullet, are skipped: no damage and
		// no return to the pool.
		if(col.gameObject.tag != otherObjectTypeIgnore && !col.gameObject.tag.Contains("Bullet"))
		{
			// A slot that is not in use deals no damage and plays no effect, but the bullet is
			// still flagged for reset below.
			if (GameManager.bullets [indexInPool].inUse) {
				// A grass hit does no damage: it rewinds and restarts the slot's particle effect
				// from time zero.
				if (col.gameObject.tag == "Grass") {
					GameManager.bullets[indexInPool].particleSystem.time = 0.0f;
					GameManager.bullets[indexInPool].particleSystem.Clear();
					if(GameManager.bullets[indexInPool].particleSystem.isPlaying){
						GameManager.bullets[indexInPool].particleSystem.Stop ();
					}
					GameManager.bullets[indexInPool].particleSystem.Play ();
				} else {
					if(col.gameObject.tag == typeOfObjectToHurt){
						// This flag stays set until Update recycles the bullet, so a second
						// contact in the same flight cannot deal damage again.
						if(!hurtEnemy){
							hurtEnemy = true;
							if(isPlayerBullet){
								float lastDmg = damage;
								if(col.gameObject.name.Contains("Head")){
									// A collider whose name contains "Head" takes 4.5 times the
									// damage, so 10 becomes 45.
									lastDmg *= 4.5f;
								}
								// Every collider tagged as typeOfObjectToHurt needs an
								// EnemyBodyPartScript with enemyScript set, or this throws.
								EnemyScript enemyScript = col.gameObject.GetComponent<EnemyBodyPartScript>().enemyScript;
								// The hit marker appears only when damagePerson returns true.
								if(enemyScript.damagePerson(lastDmg, col.contacts[0].point, col.relativeVelocity)){
									GameManager.Instance.showHitMarker(contactPointLocation);
								}
							} else {
								float lastDmg = damage;
								// An enemy bullet that lands more than 0.1 units above the
								// player's pivot deals double damage, so 10 becomes 20.
								if(componentTransform.position.y > col.gameObject.transform.position.y+0.1f){
									lastDmg *= 2;
								}
								GameManager.playerScript.damagePlayer(lastDmg, owner.transform);
							}
						}
					}
				}
			}
			// Recycling waits for the next Update, so it happens outside the physics callback.
			toDestroy = true;
			lastContactPoint = contactPoint;
		}
	}

	void FixedUpdate(){
		if (GameManager.bullets [indexInPool].inUse) {
			// The collider is as long as one step's travel, so at 0.02 s and 100 units/s its
			// height is 2.
			capsuleCollider.height = Time.fixedDeltaTime * body.velocity.magnitude;
		}
		transform.localScale = Vector3.one;
	}

	void Update(){
		if (toDestroy) {
			toDestroy = false;
			hurtEnemy = false;
			GameManager.bullets[indexInPool].inUse = false;
			GameManager.Instance.resetBullet(indexInPool);
			// Turns the bullet's up axis along the surface normal at the stored contact.
			transform.rotation = Quaternion.FromToRotation(Vector3.up, lastContactPoint.normal);
			componentTransform.position = lastContactPoint.point;
		}
	}
}
