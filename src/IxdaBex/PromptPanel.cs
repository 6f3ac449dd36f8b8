using System.Collections;
using UnityEngine;

namespace IxdaBex
{
    /// <summary>
    /// The prompt dialog: a localised title and message with either one OK button or yes and no
    /// buttons. The OK and yes buttons call Yes, the no button calls No; each closes the dialog and
    /// then runs its action.
    /// </summary>
    public class PromptPanel : MonoBehaviour
    {
        public enum Buttons
        {
            Prompt,
            YesNoButtons
        }

        public LocalisedText title;
        public LocalisedText message;
        public GameObject okButton;
        public GameObject yesButton;
        public GameObject noButton;

        private System.Action onYes;
        private System.Action onNo;

        /// <summary>
        /// title and messageKey are localisation keys; either action may be null.
        /// </summary>
        public static void Open(string title, string messageKey, Buttons buttons, System.Action onYes, System.Action onNo)
        {
            var def = UiManager.LoadDialog<Dialog>("PromptDialog");
            UiManager.get().StartCoroutine(SetPrompt(def, title, messageKey, buttons, onYes, onNo));
        }

        private static IEnumerator SetPrompt(UiResourceDef def, string title, string messageKey, Buttons buttons, System.Action onYes, System.Action onNo)
        {
            while (!def.IsLoaded || !def.instance || !def.instance.gameObject.activeSelf) yield return 0;

            var panel = def.instance.GetComponentInChildren<PromptPanel>(true);
            panel.onYes = onYes;
            panel.onNo = onNo;
            panel.title.text = title;
            panel.message.text = messageKey;
            panel.okButton.SetActive(buttons == Buttons.Prompt);
            panel.yesButton.SetActive(buttons == Buttons.YesNoButtons);
            panel.noButton.SetActive(buttons == Buttons.YesNoButtons);
        }

        public void Yes()
        {
            Close(onYes);
        }

        public void No()
        {
            Close(onNo);
        }

        /// <summary>
        /// The dialog is closed before the action runs, so an action that opens another dialog is
        /// not popped with it.
        /// </summary>
        private void Close(System.Action action)
        {
            onYes = null;
            onNo = null;
            GetComponentInParent<Dialog>().CloseDialog();
            if (action != null)
            {
                action();
            }
        }
    }
}
