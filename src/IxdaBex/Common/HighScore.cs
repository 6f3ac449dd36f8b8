using UnityEngine;
using UnityEngine.Events;

namespace IxdaBex.Common
{
    /// <summary>
    /// Reports scores to the leaderboard and passes on the rank it gives back (1 is the best).
    /// </summary>
    [RequireComponent(typeof(Singleton))]
    public class HighScore : MonoBehaviour
    {
        [System.Serializable]
        public class IntEvent : UnityEvent<int> { }

        public IntEvent OnRankingChanged = new IntEvent();

        public int LastRank { get; private set; }

        public void SubmitScore(int score)
        {
            StandIn.Leaderboard.Board.ReportScore(score, OnRank);
        }

        private void OnRank(int rank)
        {
            LastRank = rank;
            OnRankingChanged.Invoke(rank);
        }
    }
}
