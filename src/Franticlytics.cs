/*
 * Reports the end of a game to analytics: SendData reads six counters from the linked player and
 * sends them as one "gameOver" custom event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class Franticlytics : MonoBehaviour
{
    /// <summary>
    /// Must be linked before SendData runs; Program.Build links it.
    /// </summary>
    public PlayerMovement player;

    public void SendData()
    {
        Analytics.CustomEvent("gameOver", new Dictionary<string, object>
        {
            { "score", player.score },
            { "killedBy", player.killedBy },
            { "birdsKilledPerSession", player.birdsKilledPerSession },
            { "secondWindHeight", player.secondWindHeight },
            { "secondWindAdsViewed", player.secondWindAdsViewed },
            { "gameOverAdsViewed", player.gameOverAdsViewed }
        });
    }
}
