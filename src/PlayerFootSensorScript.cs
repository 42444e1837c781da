/*
 * Sets GameManager's shared grounded flag whenever any collider enters this trigger.
 */
using UnityEngine;

public class PlayerFootSensorScript : MonoBehaviour
{
    private void OnTriggerEnter(Collider col)
    {
        GameManager.isPlayerTouchingGround = true;
        if (col.gameObject.tag == "Grass")
        {
            GameManager.isPlayerTouchingGround = true;
        }
    }
}
