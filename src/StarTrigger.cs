/*
 * Each physics step a body enters or stays in this trigger, it gets an impulse against the
 * player's motion plus the player's up axis, scaled by _force.
 */
using UnityEngine;

public class StarTrigger : MonoBehaviour
{
    [SerializeField] private Transform   _playerTransform;
    [SerializeField] private Rigidbody2D _playerRigidbody2D;

    [SerializeField] private float _force = 1f;

    void OnTriggerEnter2D(Collider2D other)
    {
        // Velocity (3,0) with up (0,1) gives (-1,1) times _force; a player at rest normalizes to
        // zero, leaving only the up push.
        other.GetComponent<Rigidbody2D>().AddForce((-_playerRigidbody2D.velocity.normalized + (Vector2)_playerTransform.up) * _force, ForceMode2D.Impulse);
    }

    void OnTriggerStay2D(Collider2D other)
    {
        other.GetComponent<Rigidbody2D>().AddForce((-_playerRigidbody2D.velocity.normalized + (Vector2)_playerTransform.up) * _force, ForceMode2D.Impulse);
    }
}
