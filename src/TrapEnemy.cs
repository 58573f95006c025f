/*
 * Flags an Enemy as trapped when its collider enters this trigger.
 */
using UnityEngine;

public class TrapEnemy : MonoBehaviour
{
    void OnTriggerEnter(Collider other)
    {
        Enemy enemy = other.gameObject.GetComponent<Enemy>();
        if (enemy != null) enemy.isTrapped = true;
    }
}
