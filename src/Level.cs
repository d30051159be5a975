/*
 * Tracks one level's enemies and players. Each enemy death removes that enemy from the list, and
 * the last removal raises the static all-enemies-killed event. Any player death raises the static
 * player-killed event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Level : MonoBehaviour
{
    [SerializeField] private List<Human> enemys;
    [SerializeField] private List<Human> players;

    public static event Action EventOnAllEnemiesKilled;
    public static event Action EventOnPlayerKilled;

    private void Start()
    {
        foreach (var e in enemys)
        {
            e.EventOnKilled += () =>
            {
                // The Contains check stops a repeated kill of the same enemy from counting twice,
                // so the event fires once.
                if(enemys.Contains(e))
                {
                    enemys.Remove(e);

                    if (enemys.Count == 0)
                        EventOnAllEnemiesKilled?.Invoke();
                }
            };
        }

        foreach(var p in players)
        {
            p.EventOnKilled += OnGameOver;
        }
    }

    private void OnGameOver()
    {
        EventOnPlayerKilled?.Invoke();
    }
}
