/*
 * Controls one marble's visuals and physics through a race. Spawn places it and calls Reset to
 * turn rendering, trail, physics and collider back on. Win plays a particle burst and then
 * switches those same four off. StopTime freezes the ball's motion and later resumes it.
 */
using UnityEngine;
using System.Collections;

public class Ball : MonoBehaviour
{
    [SerializeField]
    private Transform _transform;

    [SerializeField]
    private SpriteRenderer _spriteRenderer;

    [SerializeField]
    private TrailRenderer _trailRenderer;

    [SerializeField]
    private Rigidbody2D _rigidbody2D;

    [SerializeField]
    private CircleCollider2D _circleCollider2D;

    [SerializeField]
    private bool _isPlayer = false;

    [SerializeField]
    private string _name;

    private Vector2 _velocityBeforeTimeStop;


    /// <summary>
    /// Picks 2, 3 or 4 bursts, since the int overload of Random.Range excludes its upper bound. It
    /// starts the emitter with that count and waits once per burst before hiding the ball and
    /// freezing it in place.
    /// </summary>
    public IEnumerator Win()
    {
        // Coroutine for the win
        int burstCount = UnityEngine.Random.Range(2, 5);

        // Emiting particules
        StartCoroutine(WinController.Instance.Emit(_transform, _spriteRenderer.color, burstCount, _isPlayer));

        while (burstCount > 0)
        {
            yield return StaticWaitForSeconds.wfs0_15;
            burstCount--;
        }

        // Then disable component
        _spriteRenderer.enabled = false;
        _trailRenderer.emitting = false;

        _rigidbody2D.isKinematic = true;
        _rigidbody2D.velocity = Vector2.zero;

        _circleCollider2D.enabled = false;
    }

    public void Spawn(Vector2 position)
    {
        _transform.position = position;
        Reset();
    }

    public void Reset()
    {
        _spriteRenderer.enabled = true;
        _trailRenderer.emitting = true;

        _rigidbody2D.isKinematic = false;
        _circleCollider2D.enabled = true;
    }

    // Method to manage the time stop for the ball
    public void StopTime(bool timeStop)
    {
        // Pausing saves the linear velocity so that resuming can restore it. Angular velocity is
        // zeroed but not saved, so any spin is lost across a pause.
        if (timeStop)
        {
            _velocityBeforeTimeStop = _rigidbody2D.velocity;
            _rigidbody2D.gravityScale = 0;
            _rigidbody2D.angularDrag = 100;

            _rigidbody2D.velocity = Vector2.zero;
            _rigidbody2D.angularVelocity = 0;
        }
        else
        {
            // These resume values are fixed here; they are not the values the body had before the
            // pause.
            _rigidbody2D.gravityScale = 1.5f;
            _rigidbody2D.angularDrag = 0.2f;

            _rigidbody2D.velocity = _velocityBeforeTimeStop;
        }
    }

    public bool IsPlayer()
    {
        return _isPlayer;
    }

    private void OnValidate()
    {
        _circleCollider2D = GetComponent<CircleCollider2D>();
        _rigidbody2D = GetComponent<Rigidbody2D>();
    }
}
