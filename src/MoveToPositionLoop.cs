/*
 * Moves a rigidbody back and forth along the line between two marker transforms at constant speed.
 * OnValidate caches the marker positions, both unit directions and their gap into hidden
 * serialized fields, and play mode reads only these cached values. Each physics step moves the
 * body along one direction and flips _sens once it is farther than the gap from the end it is
 * leaving.
 */
using UnityEngine;

public class MoveToPositionLoop : PropsBehaviour {
    [SerializeField] private Transform _transform1;
    [SerializeField] private Transform _transform2;
    [SerializeField] private bool _sens = false;
    
    /// <summary>
    /// Filled by OnValidate, so moving the markers only takes effect after an editor change.
    /// </summary>
    [SerializeField, HideInInspector] private Vector2 _pos1;
    [SerializeField, HideInInspector] private Vector2 _pos2;
    [SerializeField, HideInInspector] private Vector2 _direction1;
    [SerializeField, HideInInspector] private Vector2 _direction2;
    
    [SerializeField, HideInInspector] private float _distance;
    [SerializeField] private float _moveSpeed = 1f;


    public override void PropsInit() {

    }

    public override void PropsFixedUpdate() {
        if (_sens) {
            _rigidbody2D.MovePosition(_rigidbody2D.position + _direction1 * (_moveSpeed * Time.fixedDeltaTime));
            // Heading toward _pos1; being farther than the gap from _pos2 means _pos1 was passed
            // by at most one step, so the body turns.
            if (_distance < Vector2.Distance(_rigidbody2D.position, _pos2)) _sens = false;
        }
        else {
            _rigidbody2D.MovePosition(_rigidbody2D.position + _direction2 * (_moveSpeed * Time.fixedDeltaTime));
            if (_distance < Vector2.Distance(_rigidbody2D.position, _pos1)) _sens = true;
        }
    }

    private void OnValidate() {
        _pos1 = _transform1.position;
        _pos2 = _transform2.position;
        _direction1 = _pos1 - _pos2;
        _direction2 = _pos2 - _pos1;
        _direction1.Normalize();
        _direction2.Normalize();
        _distance = Vector2.Distance(_pos1, _pos2);

        // A Rigidbody2D is added if absent so PropsFixedUpdate has a body to move.
        _rigidbody2D = GetComponent<Rigidbody2D>();
        if (_rigidbody2D == null) _rigidbody2D = gameObject.AddComponent<Rigidbody2D>();
    }
}
