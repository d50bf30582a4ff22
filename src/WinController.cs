using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on the goal (layer 11). Balls finish in the order they enter its trigger; the first of
/// the player's balls to arrive gives the player's place and starts the end-game count.
/// NewRace must run before each race so the order starts again from first place.
/// </summary>
public class WinController : MonoBehaviour
{
    public static WinController Instance;

    [SerializeField]
    private CoinsController _coinsController;
    [SerializeField]
    private UiController _uiController;
    [SerializeField]
    private BallsController _ballsController;

    [Header("Bursts")]
    [SerializeField]
    private GameObject _burstPrefab;
    [SerializeField]
    private GameObject _playerBurstPrefab;
    [SerializeField]
    private float _burstLifeTime = 1f;

    private List<Ball> _arrivals = new List<Ball>();
    private bool _playerArrived;

    private void Awake()
    {
        Instance = this;
    }

    public void NewRace()
    {
        _arrivals.Clear();
        _playerArrived = false;
    }

    /// <summary>
    /// Places count bursts at the ball, 0.15 s apart, tinted with its colour. The player's balls
    /// use their own burst when one is set.
    /// </summary>
    public IEnumerator Emit(Transform target, Color color, int count, bool isPlayer)
    {
        GameObject prefab = (isPlayer && _playerBurstPrefab != null) ? _playerBurstPrefab : _burstPrefab;

        while (count > 0)
        {
            GameObject burst = Instantiate(prefab, target.position, Quaternion.identity, transform);
            SpriteRenderer spriteRenderer = burst.GetComponent<SpriteRenderer>();
            if (spriteRenderer != null)
            {
                spriteRenderer.color = color;
            }
            Destroy(burst, _burstLifeTime);

            count--;
            if (count > 0)
            {
                yield return StaticWaitForSeconds.wfs0_15;
            }
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
        Ball ball = other.GetComponent<Ball>();
        // Ball.Win turns the collider off a little later, so the same ball can still touch the
        // goal again; it finishes only once.
        if (ball == null || _arrivals.Contains(ball))
        {
            return;
        }

        _arrivals.Add(ball);
        int place = _arrivals.Count;

        ball.StartCoroutine(ball.Win());

        // Only the first of the player's balls counts; the player's other marbles just finish.
        if (ball.IsPlayer() && !_playerArrived)
        {
            _playerArrived = true;
            _coinsController.StartCoroutine(_coinsController.EndGameGain(place, GetNbRacers()));
            _uiController.SetEndGameTrigger();
        }
    }

    /// <summary>
    /// Counts the balls SpawnBalls left active: the player's ball, its extra marbles and the
    /// league's balls.
    /// </summary>
    private int GetNbRacers()
    {
        int nbRacers = _ballsController.PlayerBall.gameObject.activeInHierarchy ? 1 : 0;

        for (int i = 0; i < _ballsController.OtherPlayers.Length; i++)
        {
            if (_ballsController.OtherPlayers[i].gameObject.activeInHierarchy) nbRacers++;
        }

        for (int i = 0; i < _ballsController.BallList.Count; i++)
        {
            if (_ballsController.BallList[i].gameObject.activeInHierarchy) nbRacers++;
        }

        return nbRacers;
    }
}
