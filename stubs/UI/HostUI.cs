// The host's side of the UI and plug-in stand-in (not the engine's API): tap a button as a finger
// would, list the open screens, count the ads shown;
// clears the service stand-ins' records on Host.Reset.
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace StandIn
{
    public static partial class Host
    {
        /// Ads shown through Advertisement.Show.
        public static int AdsShown;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void RegisterUiReset() => OnReset += () =>
        {
            AdsShown = 0;
            Billing.Store.Paid = false; Billing.Store.Asked.Clear(); Billing.Store.Purchased.Clear();
            Social.Network.SharedLinks.Clear(); Social.Network.Invites.Clear(); Social.Network.NextInviteRecipients = 0;
            Leaderboard.Board.Scores.Clear();
            Analytics.Events.Recorded.Clear();
        };

        /// Taps the active button of that name in the loaded scenes: pointer down and up on its object,
        /// then its onClick unless it is not interactable. False when no such button is open or it is not interactable.
        public static bool Tap(string buttonName)
        {
            var button = AllRoots().SelectMany(r => r.GetComponentsInChildren<Button>())
                .FirstOrDefault(b => b.gameObject.name == buttonName && b.isActiveAndEnabled);
            if (button == null) return false;
            var data = new PointerEventData();
            foreach (var h in button.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
            foreach (var h in button.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
            if (!button.interactable) return false;
            button.onClick.Invoke();
            return true;
        }

        /// One block per open panel or dialog (an active object holding a component of the game's UiPanel
        /// or a subclass): its name, then its active texts and buttons, those of panels inside it left to them.
        public static string DescribeScreens()
        {
            var blocks = new List<StringBuilder>();
            foreach (var root in AllRoots()) Walk(root.transform, blocks, null);
            return string.Concat(blocks);
        }

        static bool IsPanel(GameObject go) => go.GetComponents<MonoBehaviour>().Any(c =>
        {
            for (var t = c.GetType(); t != null; t = t.BaseType) if (t.Name == "UiPanel") return true;
            return false;
        });

        static void Walk(Transform t, List<StringBuilder> blocks, StringBuilder panel)
        {
            var go = t.gameObject;
            if (!go.activeInHierarchy) return;
            if (IsPanel(go)) blocks.Add(panel = new StringBuilder(go.name + "\n"));
            if (panel != null)
            {
                foreach (var text in go.GetComponents<TMP_Text>()) if (text.enabled) panel.Append("  text ").Append(go.name).Append(": \"").Append(text.text).Append("\"\n");
                foreach (var b in go.GetComponents<Button>()) if (b.enabled) panel.Append("  button ").Append(go.name).Append(b.interactable ? "\n" : " (not interactable)\n");
                foreach (var d in go.GetComponents<TMP_Dropdown>()) if (d.enabled) panel.Append("  dropdown ").Append(go.name).Append(d._shown ? " (list shown)\n" : "\n");
            }
            foreach (Transform child in t) Walk(child, blocks, panel);
        }
    }
}
