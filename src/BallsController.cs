/*
 * Spawns and drives the marbles in a race: the player ball, a number of other-player balls, and
 * balls from BallList that make up the rest of the league's marble count. GetNbMarble is the
 * shared count. It limits how many player controllers are updated or started and how many
 * other-player balls are shown. Spawn slots come from _spawnPositions, which is shuffled after
 * each spawn, so the next SpawnBalls call uses a new order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AlreNor.Tools.Extensions;

public class BallsController : MonoBehaviour
{
    [SerializeField]
    private PlayerController[] _playerControllers;

    [SerializeField]
    private LeagueUpgradable _leagueUpgradable;

    [SerializeField]
    private Upgradable _marble;

    public Ball PlayerBall;
    public Ball[] OtherPlayers;

    [SerializeField]
    private List<Vector2> _spawnPositions = new List<Vector2>();
    public List<Ball> BallList = new List<Ball>();

    private static System.Random rng = new System.Random();

    public void FixedUpdateBallController()
    {
        int nbMarble = GetNbMarble();
        for (int i = 0; i < nbMarble; i++)
        {
            _playerControllers[i].FixedUpdatePlayer();
        }
    }

    public void Play()
    {
        int nbMarble = GetNbMarble();
        for (int i = 0; i < nbMarble; i++)
        {
            _playerControllers[i].Play();
        }
    }

    public void SpawnBalls()
    {
        PlayerBall.Spawn(_spawnPositions[0]);

        // Compare the number of other possibly visible (YUP MAX LEAGUE) and actual visible (YUP ligue)
        int nbMarbleLimited = GetNbMarble();

        // for other players balls
        for (int i = 0, n = OtherPlayers.Length; i < n; i++)
        {
            // OtherPlayers does not include the player ball, so with a count of 3 only
            // OtherPlayers[0] and [1] are shown, at positions 1 and 2.
            if (i < nbMarbleLimited - 1)
            {
                OtherPlayers[i].Spawn(_spawnPositions[i + 1]);
                OtherPlayers[i].gameObject.SetActive(true);
            }
            else OtherPlayers[i].gameObject.SetActive(false);
        }

        // For this index
        int nbBallListToSpawn = _leagueUpgradable.GetCurrentNbMarble() - nbMarbleLimited + 1;

        // BallList fills the slots after the player balls. With a league count of 8 and
        // GetNbMarble of 3, six balls go to positions 3 to 8, so _spawnPositions needs at least
        // league count + 1 entries.
        for (int i = 0, n = BallList.Count; i < n; i++)
        {
            if (i < nbBallListToSpawn)
            {
                BallList[i].Spawn(_spawnPositions[i + nbMarbleLimited]);
                BallList[i].gameObject.SetActive(true);
            }
            else BallList[i].gameObject.SetActive(false);
        }

        RandomizePosition();
    }

    public void AddNewMarble()
    {
        // Index GetNbMarble() - 2 is the last other-player slot that SpawnBalls would show for the
        // current count. For a count of 4 this is OtherPlayers[2], which is placed at the origin.
        OtherPlayers[GetNbMarble() - 2].Spawn(Vector2.zero);
        OtherPlayers[GetNbMarble() - 2].gameObject.SetActive(true);
    }

    public List<Ball> GetCurrentVisibleBalls()
    {
        List<Ball> balls = new List<Ball>();

        // Get every visible balls regarding the league
        int nbLeagueMarbles = _leagueUpgradable.GetCurrentNbMarble();
        // Takes the first league-count entries of BallList, so BallList must hold at least that
        // many balls.
        for (int i = 0; i < nbLeagueMarbles; i++)
        {
            balls.Add(BallList[i]);
        }

        return balls;
    }

    public void RandomizePosition()
    {
        int n = _spawnPositions.Count;
        // In-place Fisher–Yates shuffle using the static generator shared by every instance.
        while (n > 1)
        {
            n--;
            int k = rng.Next(n + 1);
            Vector2 value = _spawnPositions[k];
            _spawnPositions[k] = _spawnPositions[n];
            _spawnPositions[n] = value;
        }
    }
    public int GetNbMarble()
    {
        return (int)_marble.GetPreviousValue();
    }

    void OnValidate()
    {
        BallList.Clear();
        BallList = GetComponentsInChildren<Ball>().ToList();

        _spawnPositions.Clear();
        // Spawn positions are the world positions of the tagged object's children. The list stays
        // empty if no object has the tag.
        var go = GameObject.FindGameObjectWithTag("SpawnPositions");

        if(go == null)
            return;

        foreach (var child in go.GetChildren())
        {
            _spawnPositions.Add(child.transform.position);
        }
    }
}
