/*
 * Sets the speed of any body inside this trigger to 100 / _force, keeping its direction, on entry
 * and on each physics step it stays.
 */
using UnityEngine;

public class BlobTrigger : MonoBehaviour {
    [SerializeField] private float _force = 2f;

    private void OnTriggerEnter2D(Collider2D other) {
        Rigidbody2D rb = other.GetComponent<Rigidbody2D>();
        // With the default _force of 2 the speed becomes 50.
        rb.velocity = rb.velocity.normalized * 100 / _force;
    }
    
    private void OnTriggerStay2D(Collider2D other) {
        Rigidbody2D rb = other.GetComponent<Rigidbody2D>();
        rb.velocity = rb.velocity.normalized * 100 / _force;
    }
}
