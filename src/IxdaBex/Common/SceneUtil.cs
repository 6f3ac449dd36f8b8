/*
 * Drives a full-screen fade, a pause screen and scene loads for one scene. Awake starts a fade
 * from opaque; Update then moves the shared alpha field by 1/fadeTime per scaled second and copies
 * it to the overlay Image, and OnGUI draws an optional texture with the same alpha. Pausing shows
 * one named PauseScreenPanel, dims the overlay and grows the pause screen in on unscaled time;
 * resuming reverses that and broadcasts OnResume. Loading closes the pause screen, fades to
 * opaque, may show an ad, then loads the scene by build index. Static helpers reach the component
 * through instance.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace IxdaBex.Common
{
    [AddComponentMenu("IxdaBex/Scene/Scene Utilities")]
    public class SceneUtil : MonoBehaviour
    {
        public string defaultPauseScreenPanel;
        public Image fadeOutImage;
        public Texture2D fadeOutTexture; // Texture that will overlay the screen. This can be a black image or a loading graphic.
        public float fadeTime = 0.8f;
        public GameObject pauseScreen;
        /// <summary>
        /// Colour of the pause screen's Image, read in Start; fadeIn and fadeOut scale its alpha by
        /// 0 to 1, so that Image is required.
        /// </summary>
        private Color pauseScreenColor;
        /// <summary>
        /// Set to fadeTime / 4 in Start, e.g. 0.8 gives 0.2 s; it times the dimmer, the pause
        /// screen's grow and shrink, and the wait before a load.
        /// </summary>
        private float pauseScreenFadeTime;
        public float pauseScreenAlpha = 0.7f;
        public float pauseTimeScale;
        public bool pauseScreenAdjustVolume = false;
        public float sceneVolume = 1f; // AudioListener volume
        private float alpha = 1f; // the texture's alpha value between 0 and 1
        private int drawDepth = 900; // the texture's order in the draw hierarchy: a low number means it renders on top

        private int fadeDir = -1; // direction to fade: in = -1 or out = 1
        /// <summary>
        /// Assigned in Start, so the static helpers log and return if they are called before any
        /// SceneUtil has started.
        /// </summary>
        public static SceneUtil instance;

        public int targetFrameRate = 60;
        /// <summary>
        /// These are static, so load and ad counts carry across scene loads for the whole session.
        /// </summary>
        private static int sceneLoadCount;
        private static int lastSceneAdShown;
        public int minScenesPerAd = 3;
        public float minTimeBetweenAds = 60f;
        private static float lastTimeAdShown;

        public static void showPauseScreen(string panelname)
        {
            if (SceneUtil.instance == null)
            {
                Debug.Log("SceneUtil::showPauseScreen: No instance?");
                return;
            }

            SceneUtil.instance.pauseScene(panelname);
        }

        public static void initiateRestartScene()
        {
            if (SceneUtil.instance == null)
            {
                Debug.Log("SceneUtil::restartScene: No instance?");
                return;
            }

            SceneUtil.instance.restartScene();
        }

        private void Start()
        {
            Application.targetFrameRate = targetFrameRate;
            instance = this;
            if (pauseScreen != null)
            {
                pauseScreenColor = pauseScreen.GetComponent<Image>().color;
            }

            pauseScreenFadeTime = fadeTime / 4f;
        }

        public void restartScene()
        {
            loadScene(SceneManager.GetActiveScene().buildIndex);
        }

        /// <summary>
        /// Opens the pause screen on the chosen panel, or, if it is already open, switches panel
        /// and eases to that panel's height; does nothing without a pause screen.
        /// </summary>
        public void pauseScene(string activePanel = "")
        {
            if (pauseScreen != null)
            {
                // A null name is not replaced by the default; it matches no panel, so every panel
                // is hidden.
                if (activePanel == string.Empty)
                {
                    activePanel = defaultPauseScreenPanel;
                }

                var panelSize = -400f;

                var rt = pauseScreen.GetComponent<RectTransform>();
                var children = pauseScreen.GetComponentsInChildren<PauseScreenPanel>(true);
                foreach (var panel in children)
                {
                    panel.gameObject.SetActive(panel.gameObject.name == activePanel);
                    if (panel.gameObject.name == activePanel && !float.IsNaN(panel.m_maxHeight))
                    {
                        // E.g. m_maxHeight 1200 gives a height delta of -720; NaN keeps -400, and
                        // among panels sharing the name the last one with a number wins.
                        panelSize = panel.m_maxHeight - 1920f;
                    }
                }

                // The pause screen is made clear and zero-scaled before it is activated because
                // fadeIn waits a frame before drawing, so otherwise it would show at full size for
                // that frame.
                if (!isPauseScreenOpen())
                {
                    rt.transform.localScale = Vector3.one;
                    rt.sizeDelta = new Vector2(rt.sizeDelta.x, panelSize);

                    if (fadeOutImage != null)
                    {
                        fadeOutImage.gameObject.SetActive(true);
                    }

                    // start an opened pause screen
                    pauseScreen.GetComponent<Image>().color = new Color(1, 1, 1, 0);
                    pauseScreen.transform.localScale = Vector3.zero;
                    pauseScreen.SetActive(true);
                    StartCoroutine(fadePanelFadeIn());

                    BroadcastMessage("OnPause", SendMessageOptions.DontRequireReceiver);

                    StartCoroutine(fadeIn(pauseScreen.GetComponent<Image>()));
                    Utils.PauseTime();
                }
                else
                {
                    // Already open: only the height animates, over half of pauseScreenFadeTime.
                    StartCoroutine(smoothResize(rt, new Vector2(rt.sizeDelta.x, panelSize), pauseScreenFadeTime / 2f));
                }
            }
        }

        /// <summary>
        /// Linear ease of sizeDelta over dt seconds of unscaled time, so Time.timeScale does not
        /// affect it; it finishes exactly on newSize.
        /// </summary>
        private IEnumerator smoothResize(RectTransform rt, Vector2 newSize, float dt)
        {
            var startSize = rt.sizeDelta;
            var startTime = Time.unscaledTime;
            var endTime = Time.unscaledTime + dt;

            while (Time.unscaledTime <= endTime)
            {
                rt.sizeDelta = Vector2.Lerp(startSize, newSize, (Time.unscaledTime - startTime) / (endTime - startTime));
                yield return 0;
            }

            rt.sizeDelta = newSize;
        }

        private IEnumerator fadePanelFadeIn()
        {
            if (fadeOutImage != null)
            {
                var startAlpha = alpha;
                var startTime = Time.unscaledTime;
                var targetAlpha = pauseScreenAlpha;
                var targetTime = Time.unscaledTime + pauseScreenFadeTime;

                while (Time.unscaledTime <= targetTime)
                {
                    alpha = Mathf.Lerp(startAlpha, targetAlpha, (Time.unscaledTime - startTime) / (targetTime - startTime));
                    fadeOutImage.color = new Color(fadeOutImage.color.r, fadeOutImage.color.g, fadeOutImage.color.b, alpha);
                    // Reactivated on every step because Update hides the dimmer whenever the fade
                    // direction is in and alpha is 0, which is the case after a finished scene
                    // fade-in.
                    fadeOutImage.gameObject.SetActive(true);
                    yield return 0;
                }

                alpha = targetAlpha;
                fadeOutImage.color = new Color(fadeOutImage.color.r, fadeOutImage.color.g, fadeOutImage.color.b, alpha);
            }
        }

        private IEnumerator fadePanelFadeOut()
        {
            if (fadeOutImage != null)
            {
                fadeOutImage.gameObject.SetActive(true);
                var startAlpha = alpha;
                var startTime = Time.unscaledTime;
                var targetAlpha = 0;
                var targetTime = Time.unscaledTime + pauseScreenFadeTime;

                while (Time.unscaledTime <= targetTime)
                {
                    alpha = Mathf.Lerp(startAlpha, targetAlpha, (Time.unscaledTime - startTime) / (targetTime - startTime));
                    fadeOutImage.color = new Color(fadeOutImage.color.r, fadeOutImage.color.g, fadeOutImage.color.b, alpha);
                    yield return 0;
                }

                alpha = targetAlpha;
                fadeOutImage.color = new Color(fadeOutImage.color.r, fadeOutImage.color.g, fadeOutImage.color.b, alpha);
                fadeOutImage.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Grows the pause screen's alpha and scale together from 0 to 1 over pauseScreenFadeTime
        /// of real time; the local alpha hides the field.
        /// </summary>
        private IEnumerator fadeIn(Image image)
        {
            var rt = image.GetComponent<RectTransform>();
            var startTime = Time.realtimeSinceStartup;
            yield return null;

            var alpha = 0f;
            while (alpha < 1f)
            {
                alpha = (Time.realtimeSinceStartup - startTime) / pauseScreenFadeTime;
                // Snapping past 0.95 ends the loop and keeps the scale from going past 1; e.g.
                // 0.97 draws as 1.
                if (alpha > 0.95f)
                {
                    alpha = 1;
                }

                image.color = new Color(pauseScreenColor.r, pauseScreenColor.g, pauseScreenColor.b, pauseScreenColor.a * alpha);
                rt.transform.localScale = Vector3.one * alpha;
                yield return null;
            }
        }

        /// <summary>
        /// Reverse of fadeIn, after which it hides the screen, calls Utils.ResumeTime, clears the
        /// dimmer's alpha, reapplies volume and broadcasts OnResume.
        /// </summary>
        private IEnumerator fadeOut(Image image)
        {
            var rt = image.GetComponent<RectTransform>();
            var startTime = Time.realtimeSinceStartup;

            var alpha = 1f;
            while (alpha > 0)
            {
                yield return null;
                // Under 0.05 the screen and dimmer are hidden early and drawn at 0; the loop still
                // runs until the recomputed alpha is 0 or less.
                if (alpha < 0.05)
                {
                    alpha = 0f;
                    image.gameObject.SetActive(false);
                    if (fadeOutImage != null)
                    {
                        fadeOutImage.gameObject.SetActive(false);
                    }
                }

                image.color = new Color(pauseScreenColor.r, pauseScreenColor.g, pauseScreenColor.b, pauseScreenColor.a * alpha);
                rt.transform.localScale = new Vector3(alpha, alpha, alpha);

                // Computed after drawing, so each frame draws the previous frame's value; e.g. 0.1
                // s into a 0.2 s fade gives 0.5.
                alpha = 1 - (Time.realtimeSinceStartup - startTime) / pauseScreenFadeTime;
            }

            image.gameObject.SetActive(false);
            Utils.ResumeTime();

            alpha = 0f;
            if (fadeOutImage != null)
            {
                fadeOutImage.color = new Color(
                    fadeOutImage.color.r,
                    fadeOutImage.color.g,
                    fadeOutImage.color.b,
                    0f);
            }

            AudioListener.volume = adjustedVolume();
            BroadcastMessage("OnResume", SendMessageOptions.DontRequireReceiver);
        }

        public float adjustedVolume()
        {
            return 1f;
        }

        public void resumeScene()
        {
            resumeScene(true);
        }

        public void resumeScene(bool panelFadeOut)
        {
            if (isPauseScreenOpen())
            {
                if (panelFadeOut)
                {
                    StartCoroutine(fadePanelFadeOut());
                }

                StartCoroutine(fadeOut(pauseScreen.GetComponent<Image>()));
            }
        }

        public void loadScene(int sceneNum)
        {
            // Passing false leaves the shared alpha to beginFade(1), which resets it to 0 and
            // fades it to opaque.
            resumeScene(false);
            StartCoroutine(doLoadScene(sceneNum));
        }

        /// <summary>
        /// Needs at least minScenesPerAd loads since the last ad, more than minTimeBetweenAds
        /// seconds of game time since it, and a ready ad. With 3 and 60 and the counters at 0, the
        /// fourth load is the first that can show one, because the count is checked before
        /// doLoadScene increments it.
        /// </summary>
        private void showAdIfRequired()
        {
            if (sceneLoadCount - lastSceneAdShown >= minScenesPerAd
                && Time.time > lastTimeAdShown + minTimeBetweenAds
                && Advertisement.IsReady())
            {
                Advertisement.Show();
                lastSceneAdShown = sceneLoadCount;
                lastTimeAdShown = Time.time;
            }
        }

        /// <summary>
        /// Counts as open until fadeOut deactivates the pause screen, so it stays true during the
        /// shrink.
        /// </summary>
        private bool isPauseScreenOpen()
        {
            return pauseScreen != null && pauseScreen.activeSelf;
        }

        /// <summary>
        /// Waits for a still-visible pause screen to finish shrinking, then for the whole fade to
        /// opaque, checks for an ad, waits a frame, counts the load and replaces the scene.
        /// </summary>
        private IEnumerator doLoadScene(int sceneNum)
        {
            if (isPauseScreenOpen())
            {
                yield return new WaitForSeconds(pauseScreenFadeTime);
            }

            yield return new WaitForSeconds(beginFade(1));
            showAdIfRequired();
            yield return null;
            ++sceneLoadCount;
            SceneManager.LoadScene(sceneNum, LoadSceneMode.Single);
        }

        void Update()
        {
            // E.g. fadeTime 0.8 moves alpha 1.25 per second, about 0.021 per frame at 60 fps.
            alpha += fadeDir * (1f / fadeTime) * Time.deltaTime; // Fade the scene in/out.
            alpha = Mathf.Clamp01(alpha); // Force (0-1) range.

            // A finished fade-in turns the overlay off instead of leaving a clear Image active.
            if (fadeDir == -1 && alpha == 0 && fadeOutImage != null)
            {
                fadeOutImage.gameObject.SetActive(false);
            }

            AudioListener.volume = adjustedVolume();
            if (fadeOutImage != null)
            {
                fadeOutImage.color = new Color(
                    fadeOutImage.color.r,
                    fadeOutImage.color.g,
                    fadeOutImage.color.b,
                    alpha);
            }
        }

        void OnGUI()
        {
            if (fadeOutTexture != null) // Only if the texture has been assigned
            {
                AudioListener.volume = adjustedVolume();
                GUI.color = new Color(GUI.color.r, GUI.color.g, GUI.color.b, alpha);
                GUI.depth = drawDepth;
                GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height),
                    fadeOutTexture,
                    ScaleMode.StretchToFill);
            }
        }

        /// <summary>
        /// 1 starts a fade from clear to opaque and -1 a fade from opaque to clear; it returns
        /// fadeTime so callers can wait it out, as doLoadScene does.
        /// </summary>
        public float beginFade(int direction)
        {
            alpha = Mathf.Clamp01(-direction); // either 0 or 1.
            fadeDir = direction;
            AudioListener.volume = adjustedVolume();
            if (fadeOutImage != null)
            {
                fadeOutImage.gameObject.SetActive(true);
                fadeOutImage.color = new Color(
                    fadeOutImage.color.r,
                    fadeOutImage.color.g,
                    fadeOutImage.color.b,
                    alpha);
            }

            enabled = true; // If the script is disabled, Update and OnGUI won't be called so the script must be enabled.
            return fadeTime; // Return the fadeTime variable for use in other scripts.
        }

        private void Awake()
        {
            // Force silence on on scene loads.
            AudioListener.volume = 0f;

            // Set the main Camera's AudioListener to enabled.
            var al = Camera.main.GetComponent<AudioListener>();
            // A camera tagged MainCamera must exist when this wakes, because Camera.main is used
            // directly.
            if (al)
            {
                al.enabled = true;
            }

            beginFade(-1); // Call the BeginFade function above to fade the scene in.
        }
    }
}
