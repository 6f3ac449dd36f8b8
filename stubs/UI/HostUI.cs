// The host's side of the UI and plug-in stand-in (not the engine's API): tap a button and move a
// control as a finger would, list the open screens, count the ads shown;
// clears the service stand-ins' records on Host.Reset.
using System.Globalization;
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

        /// The active control of that name in the loaded scenes that a finger can reach: a canvas's own enabled
        /// image (as UiManager's dialog backdrop) catches the taps meant for canvases sorted below it.
        static T Reachable<T>(string name) where T : Selectable
        {
            var backdrops = AllRoots().SelectMany(r => r.GetComponentsInChildren<Canvas>())
                .Where(c => c.GetComponent<Image>() is { enabled: true, raycastTarget: true }).Select(c => c.sortingOrder).ToList();
            return AllRoots().SelectMany(r => r.GetComponentsInChildren<T>()).FirstOrDefault(b => b.gameObject.name == name && b.isActiveAndEnabled
                && !backdrops.Any(order => order > (b.GetComponentInParent<Canvas>()?.sortingOrder ?? int.MinValue)));
        }

        /// Taps the reachable button of that name: pointer down and up on its object, then its onClick unless
        /// it is not interactable. False when no such button can be reached or it is not interactable.
        public static bool Tap(string buttonName)
        {
            var button = Reachable<Button>(buttonName);
            if (button == null) return false;
            var data = new PointerEventData();
            foreach (var h in button.GetComponents<IPointerDownHandler>()) h.OnPointerDown(data);
            foreach (var h in button.GetComponents<IPointerUpHandler>()) h.OnPointerUp(data);
            if (!button.interactable) return false;
            button.onClick.Invoke();
            return true;
        }

        /// Moves the reachable control of that name as a finger would, through its onValueChanged: a slider to the
        /// value, a toggle "on" or "off", a dropdown to an option by its text or index. False when none fits.
        public static bool SetControl(string controlName, string value)
        {
            switch (Reachable<Selectable>(controlName))
            {
                case Slider s when float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float f):
                    s.value = f;
                    return true;
                case Toggle t when value is "on" or "off":
                    t.isOn = value == "on";
                    return true;
                case TMP_Dropdown d:
                    int i = d.options.FindIndex(o => o.text == value);
                    if (i < 0 && !int.TryParse(value, out i) || i < 0 || i >= d.options.Count) return false;
                    d.value = i;
                    return true;
            }
            return false;
        }

        /// One block per open panel or dialog (an active object holding a component of the game's UiPanel
        /// or a subclass): its name, then its active texts, buttons and controls with their values, those of panels inside it left to them.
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
                foreach (var s in go.GetComponents<Slider>()) if (s.enabled) panel.Append("  slider ").Append(go.name).Append(": ").Append(s.value.ToString(CultureInfo.InvariantCulture)).Append('\n');
                foreach (var toggle in go.GetComponents<Toggle>()) if (toggle.enabled) panel.Append("  toggle ").Append(go.name).Append(toggle.isOn ? ": on\n" : ": off\n");
                foreach (var d in go.GetComponents<TMP_Dropdown>()) if (d.enabled) panel.Append("  dropdown ").Append(go.name)
                    .Append(d.options.Count > 0 ? ": " + d.options[d.value].text : "").Append(d._shown ? " (list shown)\n" : "\n");
            }
            foreach (Transform child in t) Walk(child, blocks, panel);
        }
    }
}
