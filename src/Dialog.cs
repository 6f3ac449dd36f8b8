/*
 * Dialog panel whose restore also offsets its size by the gap between two resolutions, and whose
 * close only raises OnClose.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class Dialog : UiPanel
{
    public Button CloseButton;
    public UnityEvent OnClose = new UnityEvent();

    public override void restoreTransform()
    {
        base.restoreTransform();
        var rt = GetComponent<RectTransform>();
        // For example, uiResolution 1080x1920 and ActualResolution 1080x2000 give InitialSize with
        // 80 less height.
        rt.sizeDelta = InitialSize + (UiManager.get().uiResolution - UiManager.get().ActualResolution);
    }

    public void CloseDialog()
    {
        OnClose.Invoke();
    }
}
