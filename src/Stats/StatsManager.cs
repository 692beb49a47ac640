using System.Collections.Generic;
using Events;
using UnityEngine;

namespace Stats
{
    /// <summary>
    /// Counts the perfect landings and revives of the current game, for the game-finished report.
    /// </summary>
    public class StatsManager : MonoBehaviour
    {
        public static StatsManager Instance;

        private int _perfectLandings;
        private int _revives;

        private void Awake()
        {
            Instance = this;
            GameEvents.AddListener("GameStartedEvent", OnGameStarted);
            GameEvents.AddListener("PerfectEvent.PERFECT_LANDING", OnPerfectLanding);
            GameEvents.AddListener("ReviveEvent", OnRevive);
        }

        private void OnGameStarted(Event e)
        {
            _perfectLandings = 0;
            _revives = 0;
        }

        private void OnPerfectLanding(Event e)
        {
            _perfectLandings++;
        }

        private void OnRevive(Event e)
        {
            _revives++;
        }

        public Dictionary<string, object> GetStats()
        {
            return new Dictionary<string, object>
            {
                { "Perfect Landings", _perfectLandings },
                { "Revives", _revives }
            };
        }

        private void OnDestroy()
        {
            GameEvents.RemoveListener("GameStartedEvent", OnGameStarted);
            GameEvents.RemoveListener("PerfectEvent.PERFECT_LANDING", OnPerfectLanding);
            GameEvents.RemoveListener("ReviveEvent", OnRevive);
        }
    }
}
