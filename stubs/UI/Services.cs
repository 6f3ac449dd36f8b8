// Stands in for the outside services the game's managers talk to: billing, the social network, the
// leaderboard and analytics. Each keeps what it was asked so that a test can see it, and answers as
// the service would: billing answers unpaid unless a test sets Store.Paid.
using UnityEngine;

namespace StandIn.Billing
{
    public static class Store
    {
        /// False: purchases fail with "unpaid" and restore finds nothing. Only tests set it.
        public static bool Paid;
        /// What was asked, in order: "initialize", "purchase:<productId>", "restore".
        public static readonly List<string> Asked = new List<string>();
        /// Products bought while Paid.
        public static readonly List<string> Purchased = new List<string>();

        public static void Initialize(Action onReady) { Asked.Add("initialize"); onReady?.Invoke(); }

        public static void Purchase(string productId, Action<string> onSuccess, Action<string, string> onFailed)
        {
            Asked.Add("purchase:" + productId);
            if (!Paid) { onFailed?.Invoke(productId, "unpaid"); return; }
            Purchased.Add(productId);
            onSuccess?.Invoke(productId);
        }

        /// onDone(true) when earlier purchases were found.
        public static void Restore(Action<bool> onDone, Action onFailed)
        {
            Asked.Add("restore");
            onDone?.Invoke(Paid && Purchased.Count > 0);
        }
    }
}

namespace StandIn.Social
{
    public static class Network
    {
        public static readonly List<string> SharedLinks = new List<string>();
        public static readonly List<(string appLinkUrl, string imageUrl)> Invites = new List<(string, string)>();
        /// How many friends accept the next invites; set by the host or a test.
        public static int NextInviteRecipients;

        public static void ShareLink(string url, Action onSuccess, Action<string> onFailed)
        {
            SharedLinks.Add(url);
            Debug.Log("Shared " + url);
            onSuccess?.Invoke();
        }

        public static void Invite(string appLinkUrl, string imageUrl, Action<int> onSuccess, Action<string> onFailed)
        {
            Invites.Add((appLinkUrl, imageUrl));
            Debug.Log("Invited to " + appLinkUrl + " (" + NextInviteRecipients + " recipients)");
            onSuccess?.Invoke(NextInviteRecipients);
        }
    }
}

namespace StandIn.Leaderboard
{
    public static class Board
    {
        public static readonly List<long> Scores = new List<long>();

        /// Keeps the score and answers its rank among all reported scores (1 = best).
        public static void ReportScore(long score, Action<int> onRank)
        {
            Scores.Add(score);
            onRank?.Invoke(1 + Scores.Count(s => s > score));
        }
    }
}

namespace StandIn.Analytics
{
    public static class Events
    {
        public static readonly List<(string name, IDictionary<string, object> data)> Recorded = new();

        public static void Record(string name, IDictionary<string, object> data)
        {
            Recorded.Add((name, data));
            Debug.Log("Analytics " + name + (data == null ? "" : " {" + string.Join(", ", data.Select(kv => kv.Key + ": " + kv.Value)) + "}"));
        }
    }
}
