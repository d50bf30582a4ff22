/*
 * Each time the object is enabled, starts the Animator state stored as a hash and sets the
 * playback speed. Play starts either at the fixed start time or at a random one.
 */
using UnityEngine;

public class AnimationBehaviour : MonoBehaviour
{
    [SerializeField]
    private Animator _animator;

    [SerializeField]
    private float _startAt;

    [SerializeField]
    private bool _random;

    [SerializeField]
    [HideInInspector]
    private int _fullPathHash;

    [SerializeField]
    private float _speed = 1f;

    private void OnEnable()
    {
        Play();
    }

    private void Play()
    {
        if (_random)
        {
            // Layer -1 lets the Animator find the layer, and the third argument is normalized
            // time, so 0 to 1 covers one cycle.
            _animator.Play(_fullPathHash, -1, Random.Range(0f, 1f));
        }
        else
        {
            _animator.Play(_fullPathHash, -1, _startAt);
        }

        _animator.speed = _speed;
    }

    private void OnValidate()
    {
        // Refills the reference from this object whenever Inspector values change in the editor.
        _animator = GetComponent<Animator>();
    }
}
