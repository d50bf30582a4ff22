/*
 * Each physics step a body enters or stays in this trigger, it gets an impulse straight against
 * the player's direction of travel, scaled by _force.
 */
using UnityEngine;

public class WaveTrigger : MonoBehaviour
{
    [SerializeField] private Rigidbody2D _playerRigidbody2D;

    [SerializeField] private float _force = 1f;

    void OnTriggerEnter2D(Collider2D other)
    {
        // A player at rest normalizes to a zero vector, so nothing is pushed.
        other.GetComponent<Rigidbody2D>().AddForce(-_playerRigidbody2D.velocity.normalized * _force, ForceMode2D.Impulse);
    }

    void OnTriggerStay2D(Collider2D other)
    {
        other.GetComponent<Rigidbody2D>().AddForce(-_playerRigidbody2D.velocity.normalized * _force, ForceMode2D.Impulse);
    }
}
