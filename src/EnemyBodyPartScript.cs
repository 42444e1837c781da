/*
 * Links a body-part collider to the EnemyScript that bullet hits damage.
 */
using UnityEngine;

public class EnemyBodyPartScript : MonoBehaviour {

	public EnemyScript enemyScript;

}
