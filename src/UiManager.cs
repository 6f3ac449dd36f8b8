/*
 * Builds and runs the game's interface. On first use it creates two camera-space canvases, a lower
 * one for panels and a front one for dialogs, each with a hidden full-screen backdrop image.
 * Screens are fetched through the UiResources component on the same object and reported back
 * through OnOpenPanel, which plays their open effects and pushes dialogs onto a stack. Only the
 * top dialog of that stack is shown. Closing it pops it and either plays a transition back to the
 * dialog below or, when the stack empties, fades the backdrop out and sets time scale back to 1.
 * The back key closes the top dialog or raises OnBackPressed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using IxdaBex;
using IxdaBex.Common;

/// <summary>
/// Singleton wrapper for Manager
/// </summary>
[RequireComponent(typeof(Singleton))]
public class UiManager : MonoBehaviour
{
    /// <summary>
    /// Reference resolution shared by both canvas scalers, so layouts are authored against this
    /// size.
    /// </summary>
    public Vector2 uiResolution;
    /// <summary>
    /// Full strength of the dimming backdrop; fades run between this and the same colour at zero
    /// alpha.
    /// </summary>
    public Color blockingImageColor;
    public Sprite blockingImage;
    public AudioClip dialogOpenSound;
    public AudioClip dialogCloseSound;
    public Material disabledTextMaterial;
    [Range(0f, 1f)]
    public float dialogSourceVolume = 1f;
    /// <summary>
    /// Raised only when the back key is handled while no dialog is on the stack.
    /// </summary>
    public UnityEvent OnBackPressed = new UnityEvent();

    private Dictionary<string, GameObject> currentChildScenes = new Dictionary<string, GameObject>();
    /// <summary>
    /// Open dialogs with the visible one on top; each stays subscribed to OnDialogClosed through
    /// its OnClose event until it is popped.
    /// </summary>
    private Stack<Dialog> _dialogStack;
    private Canvas _uiCanvas;
    private Canvas _dialogCanvas;
    private Canvas _uiCanvas3d;
    private AudioSource dialogAudioSource;
    /// <summary>
    /// Unscaled time of the last handled back press, kept for the quarter-second throttle in OnGUI.
    /// </summary>
    private float lastBackTime = 0f;

    /// <summary>
    /// Get singleton reference
    /// </summary>
    /// <returns>Manager singleton instance</returns>
    public static UiManager get()
    {
        return Singleton.get<UiManager>();
    }

    /// <summary>
    /// Size of the dialog canvas in reference units, as set by its Expand scaler: one axis equals
    /// uiResolution and the other grows to fit the screen, e.g. reference 1080x1920 on a 1080x2400
    /// screen gives 1080x2400 and an AspectRatio of 0.45.
    /// </summary>
    public Vector2 ActualResolution
    {
        get
        {
            return getDialogCanvas().GetComponent<RectTransform>().sizeDelta;
        }
    }

    public float AspectRatio
    {
        get
        {
            return ActualResolution.x / ActualResolution.y;
        }
    }

    /// <summary>
    /// Same RGB as blockingImageColor, so a fade to or from it only changes alpha.
    /// </summary>
    private Color blockingImageColorZeroAlpha
    {
        get
        {
            Color color = blockingImageColor;
            color.a = 0f;
            return color;
        }
    }

    /// <summary>
    /// The stack must exist before any panel is pushed; CloseAll also checks for null in case this
    /// has not run.
    /// </summary>
    void Awake()
    {
        _dialogStack = new Stack<Dialog>();
        dialogAudioSource = createAudioSource();
    }

    /// <summary>
    /// Counts the holders of a dialog-canvas screen. Load already reopens a loaded but inactive
    /// screen, and a fresh load coroutine is started only when nobody holds it and no instance
    /// exists. Two callers give a count of 2; the screen closes only on the second matching
    /// decrement.
    /// </summary>
    public static void incrementUiReference(string panelName)
    {
        var def = UiManager.get().GetComponent<UiResources>().Load(panelName, UiManager.get().getDialogCanvas().gameObject);
        if (def != null)
        {
            // A count of zero or below with no instance means this is the first holder, so the
            // count is reset before the load starts.
            if (def.ReferenceCount <= 0 && !def.IsLoaded)
            {
                def.ReferenceCount = 0;
                UiManager.get().StartCoroutine(def.LoadCoroutine);
            }
            
            def.ReferenceCount++;
        }
    }

    public static void decrementUiReference(string panelName)
    {
        var def = UiManager.get().GetComponent<UiResources>().Load(panelName, UiManager.get().getDialogCanvas().gameObject);
        if (def != null)
        {
            def.ReferenceCount--;
            // Clamping at zero keeps extra decrements from pushing the count negative, which would
            // otherwise delay a later close.
            if (def.ReferenceCount <= 0)
            {
                def.ReferenceCount = 0;
                // A screen still loading closes once it has loaded, unless it is held again by then.
                if (def.IsLoaded)
                {
                    UiManager.get().StartCoroutine(UiManager.get().DialogCloseEffect(def.instance as UiPanel));
                }
                else
                {
                    def.OnLoaded.AddListener(() => { if (def.ReferenceCount <= 0) decrementUiReference(panelName); });
                }
            }
        }
    }

    /// <summary>
    /// Parents the screen under the dialog canvas and starts the prepared load coroutine when no
    /// instance exists yet; the returned def lets the caller wait on OnLoaded.
    /// </summary>
    public static UiResourceDef LoadDialog<T>(string sceneName, bool async = false, float delay = 0f)
    {
        var def = UiManager.get().GetComponent<UiResources>().Load(sceneName, UiManager.get().getDialogCanvas().gameObject, async);
        if (!def.IsLoaded)
        {
            UiManager.get().StartCoroutine(def.LoadCoroutine);
        }
        return def;
    }

    /// <summary>
    /// Same as LoadDialog but parents the screen under the lower panel canvas.
    /// </summary>
    public static UiResourceDef LoadPanel<T>(string sceneName, bool async = false, float delay = 0f)
    {
        var def = UiManager.get().GetComponent<UiResources>().Load(sceneName, UiManager.get().getCanvas().gameObject, async);
        if (!def.IsLoaded)
        {
            UiManager.get().StartCoroutine(def.LoadCoroutine);
        }
        return def;
    }

    /// <summary>
    /// A 2D, non-looping source that plays only through the one-shots in playSound.
    /// </summary>
    private AudioSource createAudioSource()
    {
        var source = gameObject.AddComponent<AudioSource>();
        source.spatialBlend = 0f;
        source.playOnAwake = false;
        source.loop = false;
        return source;
    }

    private Canvas getCanvas()
    {
        // Creating the dialog canvas here as well means both layers always exist once either is
        // needed.
        getDialogCanvas();
        if (_uiCanvas == null)
        {
            GameObject go = new GameObject("UiCanvas", new System.Type[] {
                typeof(Canvas),
                typeof(CanvasScaler),
                typeof(Image),
                typeof(GraphicRaycaster)
            });
            // Add self as parent
            go.transform.SetParent(transform, true);
            go.transform.localScale = Vector3.one;
            go.transform.position = Vector3.zero;
            go.layer = 5; // UI

            _uiCanvas = go.GetComponent<Canvas>();
            _uiCanvas.renderMode = RenderMode.ScreenSpaceCamera;
            // Order 90 at plane distance 4 keeps panels behind the dialog canvas, which uses order
            // 99 at distance 3.
            _uiCanvas.sortingOrder = 90;
            _uiCanvas.planeDistance = 4;
            _uiCanvas.worldCamera = Camera.main;

            CanvasScaler canvasScaler = go.GetComponent<CanvasScaler>();
            canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            canvasScaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
            // A weight of 0 scales by width alone, e.g. a 1080-wide reference on a 1440-wide
            // screen gives a factor of about 1.33, whatever the height.
            canvasScaler.matchWidthOrHeight = 0;
            canvasScaler.referenceResolution = uiResolution;

            Image image = go.GetComponent<Image>();
            image.color = blockingImageColor;
            image.sprite = blockingImage;
            // The backdrop stays hidden until a dialog is pushed.
            image.enabled = false;
        }
        // Re-pointed on every call because the main camera can change when scenes change.
        _uiCanvas.worldCamera = Camera.main;
        return _uiCanvas;
    }

    private Canvas getDialogCanvas()
    {
        if (_dialogCanvas == null)
        {
            GameObject go = new GameObject("DialogCanvas", new System.Type[] {
                typeof(Canvas),
                typeof(CanvasScaler),
                typeof(Image),
                typeof(GraphicRaycaster)
            });
            // Add self as parent
            go.transform.SetParent(transform, true);
            go.transform.localScale = Vector3.one;
            go.transform.position = Vector3.zero;
            go.layer = 5; // UI

            _dialogCanvas = go.GetComponent<Canvas>();
            _dialogCanvas.renderMode = RenderMode.ScreenSpaceCamera;
            _dialogCanvas.sortingOrder = 99;
            _dialogCanvas.planeDistance = 3;
            _dialogCanvas.worldCamera = Camera.main;

            CanvasScaler canvasScaler = go.GetComponent<CanvasScaler>();
            canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            // Expand scales so that the whole reference area fits on screen, which
            // ActualResolution relies on.
            canvasScaler.screenMatchMode = CanvasScaler.ScreenMatchMode.Expand;
            canvasScaler.referenceResolution = uiResolution;

            Image image = go.GetComponent<Image>();
            image.color = blockingImageColor;
            image.sprite = blockingImage;
            image.enabled = false;
        }
        _dialogCanvas.worldCamera = Camera.main;
        return _dialogCanvas;
    }

    /// <summary>
    /// Returns quietly when no manager can be found, so panels can report opening without checking
    /// for one.
    /// </summary>
    public static void OnOpenPanel(UiPanel panel)
    {
        var self = UiManager.get();
        if (!self)
        {
            return;
        }
        self.pushPanel(panel);
    }

    private void pushPanel(UiPanel panel)
    {
        Dialog dialog = panel as Dialog;
        if (dialog != null)
        {
            // Dialogs switch on the dialog canvas backdrop so it dims and blocks what lies
            // beneath.
            var blockingImage = getDialogCanvas().GetComponent<Image>();
            blockingImage.enabled = true;
        }
        panel.gameObject.SetActive(true);

        // The full open effect runs for plain panels and for the first dialog. A dialog opened
        // over another one instead transitions from the current top, unless it is already that
        // top.
        if (_dialogStack.Count == 0 || dialog == null)
        {
            StartCoroutine(DialogOpenEffect(panel));

            // trigger OnPanelOpening for child dialog transitions, excluding own transition effect
            foreach (var transition in panel.GetComponentsInChildren<PanelTransition>())
            {
                if (transition.gameObject != panel.gameObject)
                {
                    StartCoroutine(transition.OnPanelOpening(transition.GetComponent<UiPanel>()));
                }
            }
            if (dialog != null)
            {
                // Only the first dialog fades the backdrop in; later dialogs reuse the dimmed
                // backdrop.
                StartCoroutine(BlockingFade(blockingImageColorZeroAlpha, blockingImageColor));
            }
        }
        else if (dialog != null && panel != _dialogStack.Peek())
        {
            StartCoroutine(DialogTransitionEffect(_dialogStack.Peek(), panel, false));
        }

        if (dialog != null)
        {
            _dialogStack.Push(dialog);
            // The dialog is briefly made active so OnPanelOpened reaches it, then its earlier
            // state is put back.
            bool wasActive = dialog.isActiveAndEnabled;
            dialog.gameObject.SetActive(true);
            panel.SendMessage("OnPanelOpened", SendMessageOptions.DontRequireReceiver);
            dialog.gameObject.SetActive(wasActive);
            // The listener is removed again when the dialog is popped in OnDialogClosed.
            dialog.OnClose.AddListener(OnDialogClosed);
        }
    }

    /// <summary>
    /// Uses the manager's own transition component, so backdrop fades match the default dialog
    /// transition; 0 when there is none.
    /// </summary>
    private float GetTransitionTime()
    {
        var transition = GetComponent<IPanelTransition>();
        if (transition != null)
        {
            return transition.TransitionTime();
        }
        return 0;
    }

    private void playSound(AudioClip sound)
    {
        if (sound)
        {
            // Volume is the SFX preference times dialogSourceVolume, e.g. 0.8 × 0.5 = 0.4.
            dialogAudioSource.PlayOneShot(sound, Preferences.getPreferenceValue<float>(Preferences.Key.SfxVolume) * dialogSourceVolume);
        }
    }

    /// <summary>
    /// A panel's own transition wins. Only dialogs fall back to the manager's default, so plain
    /// panels without one open instantly.
    /// </summary>
    private IPanelTransition getTransitionEffect(UiPanel panel)
    {
        var transition = panel.GetComponent<IPanelTransition>();
        if (transition == null && panel is Dialog)
        {
            transition = GetComponent<IPanelTransition>();
        }
        return transition;
    }

    private System.Collections.IEnumerator DialogOpenEffect(UiPanel panel)
    {
        if (panel is Dialog)
        {
            playSound(dialogOpenSound);
        }
        var transitionEffect = getTransitionEffect(panel);
        panel.BroadcastMessage("OnDialogOpening", SendMessageOptions.DontRequireReceiver);
        if (transitionEffect != null)
        {
            // Waits for the whole opening animation before OnDialogOpened is broadcast to the
            // panel and its children.
            yield return transitionEffect.OnPanelOpening(panel);
        }
        panel.BroadcastMessage("OnDialogOpened", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Plays the sound, runs the closing transition, broadcasts the close messages, then runs the
    /// optional onClosed coroutine to completion before the dialog is closed and deactivated.
    /// </summary>
    System.Collections.IEnumerator DialogCloseEffect(UiPanel panel, System.Collections.IEnumerator onClosed = null)
    {
        if (panel is Dialog)
        {
            playSound(dialogCloseSound);
        }
        var transitionEffect = getTransitionEffect(panel);
        panel.BroadcastMessage("OnDialogClosing", SendMessageOptions.DontRequireReceiver);
        if (transitionEffect != null)
        {
            yield return transitionEffect.OnPanelClosing(panel);
        }
        panel.BroadcastMessage("OnDialogClosed", SendMessageOptions.DontRequireReceiver);

        if (onClosed != null)
        {
            yield return onClosed;
        }

        Dialog closingDialog = panel as Dialog;
        if (closingDialog != null)
        {
            closingDialog.CloseDialog();
        }
        panel.gameObject.SetActive(false);
    }

    System.Collections.IEnumerator DialogTransitionEffect(UiPanel from, UiPanel to, bool destroyOnClose)
    {
        // The flag picks the close sound when moving back to a lower dialog and the open sound
        // when stacking a new one.
        playSound(destroyOnClose ? dialogCloseSound : dialogOpenSound);
        var transitionEffect = getTransitionEffect(to);
        if (transitionEffect != null)
        {
            yield return transitionEffect.OnPanelTransitioning(from, to);
        }
        to.gameObject.SetActive(true);
        from.gameObject.SetActive(false);

        if (destroyOnClose)
        {
            from.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Method to handle fade in/out of any image (used mainly for blocking image)
    /// </summary>
    /// <param name="fromColor">Color to fade from</param>
    /// <param name="toColor">Color to fade to</param>
    /// <returns>Coroutine that fades the blocking image over the transition time.</returns>
    IEnumerator<object> BlockingFade(Color fromColor, Color toColor)
    {
        float startTime = Time.unscaledTime;
        // Uses unscaled time so fades still run while time scale is 0.
        float endTime = Time.unscaledTime + GetTransitionTime();

        var img = getDialogCanvas().GetComponent<Image>();
        img.color = fromColor;
        img.enabled = true;

        while (Time.unscaledTime < endTime)
        {
            // Progress is elapsed time over transition time, e.g. 0.15 s into a 0.3 s transition
            // gives the halfway colour.
            img.color = Color.Lerp(fromColor, toColor, (Time.unscaledTime - startTime) / GetTransitionTime());
            yield return 0;
        }
        img.color = toColor;
        // After a fade to zero alpha the image is disabled, so it no longer draws or catches
        // raycasts.
        img.enabled = (toColor.a != 0);
    }

    /// <summary>
    /// The parameterless overload matches the signature that dialog OnClose listeners need.
    /// </summary>
    void OnDialogClosed()
    {
        OnDialogClosed(null);
    }

    void OnDialogClosed(System.Collections.IEnumerator onClosed)
    {
        if (_dialogStack.Count == 0)
        {
            return;
        }
        // Always pops the top dialog, whichever dialog raised the close event.
        Dialog dialog = _dialogStack.Pop();
        // Unsubscribing keeps a later close of this dialog from popping another one.
        dialog.OnClose.RemoveListener(OnDialogClosed);
        // Call dialog's hide methods
        dialog.SendMessage("OnPanelClosed", SendMessageOptions.DontRequireReceiver);

        // Work out if we have to show underlying panel
        if (_dialogStack.Count == 0)
        {
            // The last dialog closing runs the caller's onClosed and fades the backdrop out; with
            // dialogs still below, onClosed is not used.
            StartCoroutine(DialogCloseEffect(dialog, onClosed));
            StartCoroutine(BlockingFade(blockingImageColor, blockingImageColorZeroAlpha));
            IxdaBex.Utils.ResumeTime();
        }
        else
        {
            // Transitions back to the new top of the stack, passing true so the close sound plays.
            StartCoroutine(DialogTransitionEffect(dialog, _dialogStack.Peek(), true));
        }
    }

    private void OnGUI()
    {
        // OnGUI can pick up the same key event more than once, so back presses are throttled.
        if (Input.GetKeyUp(KeyCode.Escape) && Time.unscaledTime > (lastBackTime + 0.25f))
        {
            lastBackTime = Time.unscaledTime;
            // Did we consume the back event?
            Dialog dialog = ActiveDialog();
            if (dialog != null)
            {
                if (dialog.CloseButton)
                {
                    // Invoking the close button runs any handlers attached to it, as a tap on the
                    // button would.
                    dialog.CloseButton.onClick.Invoke();
                }
                else
                {
                    dialog.CloseDialog();
                }
            }
            else
            { // Activate Panel code
                // With no dialog open, the back press goes to whoever listens on OnBackPressed.
                OnBackPressed.Invoke();
            }
        }
    }

    /// <summary>
    /// Close all open dialog boxes
    /// </summary>
    public static void CloseAll(System.Collections.IEnumerator onClosed = null)
    {
        bool didClose = false;
        var manager = UiManager.get();
        if (manager && manager._dialogStack != null)
        {
            // Each pass pops one dialog. The caller's onClosed is used only on the pass that
            // empties the stack, so it runs once.
            while (manager._dialogStack.Count != 0)
            {
                didClose = true;
                manager.OnDialogClosed(onClosed);
            }
            // If nothing was open, the closed callback still has to run.
            if (!didClose && onClosed != null)
            {
                manager.StartCoroutine(onClosed);
            }
        }
    }

    /// <summary>
    /// Returns the top of the stack, or null when no dialog is open.
    /// </summary>
    public static Dialog ActiveDialog()
    {
        if (UiManager.get()._dialogStack.Count > 0)
        {
            return UiManager.get()._dialogStack.Peek();
        }
        return null;
    }
}
