/*
 * Drives the player ball: its alive state, a marker that follows it, the progress bar and spell
 * effects. Init marks the player dead and centres the inverter on screen; Play revives it.
 * FixedUpdatePlayer, called from outside each physics step, always moves the marker but updates
 * the progress bar and adds star acceleration only while alive. Touching a layer 11 object calls
 * Win, which ends star mode, hides the marker and stops spells. Spell effects are objects placed
 * at the ball and toggled on or off.
 */
using UnityEngine;

public class PlayerController : MonoBehaviour {
    [SerializeField] private UiController _uiController;
    [SerializeField] private Inverter _inverter;
    [SerializeField] private Transform _transform;
    [SerializeField] private Rigidbody2D _rigidbody2D;
    [SerializeField] private Transform _marqueurTransform;
    [SerializeField] private SpriteRenderer _spriteRenderer;
    [SerializeField] private TrailRenderer _trailRenderer;
    [SerializeField] private Ball _ball;
    [SerializeField] private float _starAcceleration;

    [Header("Spells")]
    [SerializeField] private GameObject _waveGameObject;
    [SerializeField] private GameObject _waveOnPlayerGameObject;
    [SerializeField] private GameObject _blobGameObject;
    [SerializeField] private GameObject _starGameObject;
    [SerializeField] private BoxCollider2D _waveCollider2D;

    private bool _isDead;
    private bool _starMode;
    private bool _stopTime;

    public void Init() {
        _isDead = true;
        // Screen centre in pixels; a 1920x1080 screen gives (960, 540).
        _inverter.Center = Vector2.right * (Screen.width / 2f) + Vector2.up * (Screen.height / 2f);
    }

    public void Play() {
        _marqueurTransform.gameObject.SetActive(true);
        _isDead = false;
    }

    public void FixedUpdatePlayer() {
        // Placed before the early return so the marker follows the ball even while dead.
        _marqueurTransform.position = _transform.position;
        if (_isDead) return;
        _uiController.UpdateProgressBar(_transform);
        // Pushes along the current heading each step while star mode lasts; a ball at rest gets no
        // force.
        if (_starMode) _rigidbody2D.AddForce(_rigidbody2D.velocity.normalized * _starAcceleration);
    }

    public void SetStar(bool active) {
        _starMode = active;
    }

    public bool GetStar() {
        return _starMode;
    }

    public void SetStopTime(bool active) {
        _stopTime = active;
    }

    public bool GetStopTime() {
        return _stopTime;
    }

    public void Death() {
        if (_isDead) return;
        _isDead = true;
    }

    public void Win() {
        _starMode = false;
        _marqueurTransform.gameObject.SetActive(false);
        StopSpell();
    }

    public void SetColor(Color color) {
        _spriteRenderer.color = color;
        // Color is a struct, so changing alpha here leaves the sprite colour untouched; the trail
        // fades from 0.9 to 0 alpha.
        color.a = 0.9f;
        _trailRenderer.startColor = color;
        color.a = 0f;
        _trailRenderer.endColor = color;
    }

    public void StartWave(float dashStrength) {
        _rigidbody2D.AddForce(_rigidbody2D.velocity.normalized * dashStrength, ForceMode2D.Impulse);
        _waveGameObject.transform.position = _rigidbody2D.position;
        // Turning the wave off here and on at the end re-enables it even if it was still active.
        _waveGameObject.SetActive(false);
        _waveOnPlayerGameObject.SetActive(true);
        _waveCollider2D.enabled = true;

        Vector3 eulerAngles = Quaternion.LookRotation(-_rigidbody2D.velocity.normalized).eulerAngles;
        // Moving right, -velocity is (-1,0,0) giving angles (0,270,0), which this branch negates
        // to (0,-270,0); moving left gives (0,90,0), raised to (0,270,0). Anything matching no
        // band ends at (0,180,0).
        if (eulerAngles.y > 269 && eulerAngles.y < 271) eulerAngles *= -1;
        else if (eulerAngles.y > 89 && eulerAngles.y < 91) eulerAngles += Vector3.up * 180;
        else if (eulerAngles.y > -1 && eulerAngles.y < 0) eulerAngles = Vector3.zero;
        else eulerAngles = Vector3.up * 180;
        // Folds yaw and pitch into one Z rotation for the 2D wave: moving right gives z = -270,
        // moving left z = 270.
        eulerAngles = Vector3.forward * eulerAngles.y - Vector3.forward * eulerAngles.x;
        _waveGameObject.transform.eulerAngles = eulerAngles;
        _waveGameObject.SetActive(true);
    }

    public void StopWave() {
        // Only the collider and the on-player effect are turned off; the placed wave object stays
        // active.
        _waveCollider2D.enabled = false;
        _waveOnPlayerGameObject.SetActive(false);
    }
    
    public void StartBlob() {
        _blobGameObject.transform.position = _rigidbody2D.position;
        _blobGameObject.SetActive(true);
    }
    
    public void StartStar() {
        _starMode = true;
        _starGameObject.SetActive(true);
    }

    public void StopStar() {
        _starGameObject.SetActive(false);
        _starMode = false;
    }

    public void StopSpell() {
        StopWave();
        StopStar();
    }

    /// <summary>
    /// Only layer 11 is handled; touching it calls Win.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other) {
        switch (other.gameObject.layer) {
            case 11: Win();
                break;
        }
    }
}
