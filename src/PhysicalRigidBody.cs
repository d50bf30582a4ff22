/*
 * Records a prop's local position and rotation the first time it is enabled and restores them on
 * each later enable, so reactivating the object returns it to its starting pose.
 */
using UnityEngine;

public class PhysicalRigidBody : PropsBehaviour {
    private Transform _transform;
    private Vector3 _initRotate;
    private Vector3 _initPos;
    private bool _initialized = false;

    public override void PropsInit() {

    }

    private void OnEnable() {
        if (!_initialized) {
            _transform = transform;
            _initPos = _transform.localPosition;
            // Rotation is stored in world space while position is local.
            _initRotate = _transform.eulerAngles;
            _initialized = true;
        }
        else {
            _transform.localPosition = _initPos;
            _transform.eulerAngles = _initRotate;
        }
    }

    private void OnValidate() {
        _rigidbody2D = GetComponent<Rigidbody2D>();
        if (_rigidbody2D == null) _rigidbody2D = gameObject.AddComponent<Rigidbody2D>();
    }
}
