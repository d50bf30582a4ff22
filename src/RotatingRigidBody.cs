/*
 * Turns a prop's rigidbody by _rotationSpeed degrees per second through MoveRotation, optionally
 * starting at a random angle, and adds a Rigidbody2D in the editor if missing.
 */
using UnityEngine;

public class RotatingRigidBody : PropsBehaviour {
    [SerializeField] private bool _random = false;
    [SerializeField] private float _rotationSpeed = 1f;

    public override void PropsInit() {
        if (_random) _rigidbody2D.rotation = Random.Range(0f, 360f);
    }

    public override void PropsFixedUpdate() {
        _rigidbody2D.MoveRotation(_rigidbody2D.rotation + _rotationSpeed * Time.fixedDeltaTime);
    }

    private void OnValidate() {
        _rigidbody2D = GetComponent<Rigidbody2D>();
        if (_rigidbody2D == null) _rigidbody2D = gameObject.AddComponent<Rigidbody2D>();
    }
}
