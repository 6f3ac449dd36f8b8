/*
 * Shows the ball library as a ring of spinning models at a far-off world point, lets the player
 * turn the ring one slot at a time, and selects or buys the ball in front. OnEnable detaches the
 * object and starts loadBalls, which builds missing models one per frame; pickLeft and pickRight
 * change startBall, and doMoveBalls animates from lastStartBall to it. The two indices are equal
 * except during a move, and _isMoving and IsLoaded hold back new moves. Closing the parent dialog
 * resets both to the library's current ball and reattaches the object.
 */
using System.Collections;
using LitJson;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using IxdaBex.Common;

namespace IxdaBex {
    public class BallPicker : MonoBehaviour {

        public UnityEvent OnBallChanged;
        /// <summary>
        /// Set for the whole of doMoveBalls.
        /// </summary>
        bool _isMoving;

        public BallLibrary ballLibrary;
        /// <summary>
        /// One model per library slot, at the same index; created lazily and kept across enables.
        /// </summary>
        GameObject[] instances;

        int lastStartBall;
        public LocalisedText m_ballName;
        public LocalisedText m_ballPrice;
        public GameObject m_ballShell;
        public bool m_useGreyscale;
        int numBalls;

        int startBall;
        /// <summary>
        /// The parent before the first enable; the object is unparented while shown and returned
        /// here on dialog close.
        /// </summary>
        Transform originalParent;

        AudioSource ballSound;

        public RenderTexture renderTex;

        public Ball SelectedBall { get { return ballLibrary.Get(startBall); } }

        /// <summary>
        /// Models are created in index order, so a filled last slot means every slot is filled.
        /// </summary>
        public bool IsLoaded { get { return instances != null && instances[numBalls - 1] != null; } }

        void Start() {
            startBall = ballLibrary.CurrentBallIndex;
            lastStartBall = startBall;
            ballSound = gameObject.AddComponent<AudioSource>();
            ballSound.volume = Common.Preferences.getPreferenceValue<float>(Common.Preferences.Key.SfxVolume);
            // A spatial blend of 0 plays the sound in 2D, so the far-off position does not
            // attenuate it.
            ballSound.spatialBlend = 0;
            ballSound.loop = true;
        }

        /// <summary>
        /// Quality levels below 3 get a 512×256 texture, others 1024×512; it is released and
        /// recreated only when the width differs.
        /// </summary>
        private void GfxChanged() {
            if (QualitySettings.GetQualityLevel() < 3) {
                if (renderTex.width != 512) {
                    renderTex.Release();
                    renderTex.width = 512;
                    renderTex.height = 256;
                    renderTex.Create();
                }
            } else {
                if (renderTex.width != 1024) {
                    renderTex.Release();
                    renderTex.width = 1024;
                    renderTex.height = 512;
                    renderTex.Create();
                }
            }
        }

        private void OnEnable() {
            // Listeners and the original parent are captured on the first enable only, so
            // reopening adds no duplicate listeners.
            if (originalParent == null) {
                var dlg = GetComponentInParent<Dialog>();
                if (dlg) {
                    dlg.OnClose.AddListener(OnDlgClose);
                }
                originalParent = transform.parent;
                Common.Preferences.get(Common.Preferences.Key.Graphics).OnChanged.AddListener(GfxChanged);
                GfxChanged();
            }

            // Detached and reset to a fixed point, unit scale and no rotation, so the ring's
            // layout ignores the dialog's transform.
            transform.parent = null;
            transform.position = new Vector3(1000, 1000, 1000);
            transform.localScale = Vector3.one;
            transform.rotation = Quaternion.identity;

            numBalls = ballLibrary.NumBalls;
            // Reopening lays the ring out around lastStartBall, which OnDlgClose sets to the
            // library's current ball.
            startBall = lastStartBall;
            

            StartCoroutine(loadBalls());
        }

        private void OnDestroy() {
            Common.Preferences.get(Common.Preferences.Key.Graphics).OnChanged.RemoveListener(GfxChanged);
        }

        private void OnDlgClose() {
            startBall = ballLibrary.CurrentBallIndex;
            lastStartBall = startBall;
            transform.parent = originalParent;
        }

        IEnumerator loadBalls() {
            // The array is allocated once and reused; later enables reposition existing models
            // instead of rebuilding them.
            if (instances == null) {
                yield return 0;
                instances = new GameObject[numBalls];

                yield return 0;
            }

            OnBallChanged.Invoke();

            for (var i = 0; i < numBalls; i++) {
                var isCurrent = i == startBall;

                var ball = ballLibrary.Get(i);
                var didLoad = false;

                if (instances[i] == null) {
                    instances[i] = Instantiate(m_ballShell, transform);
                    instances[i].GetComponent<Rigidbody>().isKinematic = true;
                    instances[i].AddComponent<Common.Rotator>();
                    didLoad = true;
                }

                // Offsetting by startBall puts the current ball at angle 0; scale follows the
                // height from getPosition, so the front ball is up to 1.25 times larger.
                var angle = getAngle(i - startBall);
                instances[i].transform.localPosition = getPosition(angle);
                instances[i].transform.localScale = Vector3.one * (1f + instances[i].transform.localPosition.y);

                ball.Build(instances[i]);

                var rot = instances[i].GetComponent<Common.Rotator>();
                rot.m_rotatePerSec = new Vector3(0, -180, 0) * ball.pickerRotationSpeed;
                rot.ignoreTimeScale = true;
                rot.enabled = isCurrent;

                if (didLoad) yield return 0; // need a frame to update bounds
            }

            var current = ballLibrary.Get(startBall);
            m_ballName.text = current.ballKey;            
            ballSound.clip = current.ballSound;
            if(ballSound.clip) 
                ballSound.Play();
            else
                ballSound.Stop();
            setBallPriceText(Utils.FormatInt(current.PriceCoins));
        }

        void setBallPriceText(string text) {
            if (m_ballPrice) { m_ballPrice.text = text; }
        }



        public int CurrentBallIndex { get { return startBall; } }

        public Ball CurrentBall { get { return ballLibrary.Get(startBall); } }

        public void pickRight() {
            // Input is ignored while a move animation is still running or the balls are still loading.
            if (_isMoving || !IsLoaded) return;

            // Steps back one slot with wrap-around: with 5 balls, startBall 0 becomes
            // Mathf.Repeat(-1, 5) = 4.
            startBall = (int) Mathf.Repeat(--startBall, ballLibrary.NumBalls);

            moveBalls();
        }

        public void pickLeft() {
            if (_isMoving || !IsLoaded) return;

            startBall = (int) Mathf.Repeat(++startBall, ballLibrary.NumBalls);

            moveBalls();
        }

        /// <summary>
        /// The dialog's choose button: an owned ball becomes current; one not owned is bought first
        /// when the coins cover its price, and otherwise nothing changes.
        /// </summary>
        public void chooseBall() {
            var ball = CurrentBall;
            if (!SavedData.IsBallOwned(ball.ballKey)) {
                if (SavedData.TotalCoins < ball.PriceCoins) return;
                SavedData.DecrementCoins(ball.PriceCoins);
                SavedData.PurchaseBall(ball);
            }
            ballLibrary.CurrentBall = ball;
        }

        void moveBalls() {
            StartCoroutine(doMoveBalls());
        }

        /// <summary>
        /// Interpolates each model's angle over 0.3 seconds of unscaled time, so it runs even at a
        /// time scale of zero, then snaps to the end layout and updates labels and sound.
        /// </summary>
        IEnumerator doMoveBalls() {
            _isMoving = true;

            var startAngles = new float[numBalls];
            var endAngles = new float[numBalls];

            for (var b = 0; b < numBalls; b++) {
                startAngles[b] = getAngle(b - lastStartBall);
                endAngles[b] = getAngle(b - startBall);

                // Takes the short way round: with 4 balls moving from 3 to 0, ball 0 starts at
                // getAngle(-3) = −4.71 and ends at 0; the gap exceeds π, so the end becomes −6.28
                // and the ball travels −1.57 instead of +4.71.
                if (Mathf.Abs(startAngles[b] - endAngles[b]) > Mathf.PI) {
                    if (endAngles[b] < startAngles[b]) endAngles[b] += Mathf.PI * 2f;
                    else endAngles[b] -= Mathf.PI * 2f;
                }
            }

            var startTime = Time.unscaledTime;
            var transitionTime = .3f;

            while (Time.unscaledTime - startTime < transitionTime) {
                for (var b = 0; b < numBalls; b++) {
                    var a = Mathf.Lerp(startAngles[b], endAngles[b], (Time.unscaledTime - startTime) / transitionTime);
                    instances[b].transform.localPosition = getPosition(a);
                    // The ball arriving in front keeps its spin orientation; the others ease
                    // toward a fixed 30° tilt.
                    if (b != startBall)
                        instances[b].transform.rotation = Quaternion.Lerp(instances[b].transform.rotation,
                            Quaternion.Euler(0, 0, 30), (Time.unscaledTime - startTime) / transitionTime);
                    instances[b].transform.localScale = Vector3.one * (1f + instances[b].transform.localPosition.y);
                }

                yield return null;
            }

            var current = ballLibrary.Get(startBall);
            setBallPriceText(Utils.FormatInt(current.PriceCoins));
            m_ballName.text = current.ballKey;           

            ballSound.clip = current.ballSound;
            if(ballSound.clip) 
                ballSound.Play();
            else
                ballSound.Stop();

            // The loop's last frame stops short of the end, so positions are set to the end angles
            // here; sine and cosine make a ±2π shift land on the same point.
            for (var b = 0; b < numBalls; b++) {
                instances[b].transform.localPosition = getPosition(endAngles[b]);
                instances[b].transform.localScale = Vector3.one * (1f + instances[b].transform.localPosition.y);
                var isCurrent = b == startBall;
                instances[b].GetComponent<Common.Rotator>().enabled = isCurrent;
                if (!isCurrent) instances[b].transform.rotation = Quaternion.Euler(0, 0, 30);
            }

            _isMoving = false;
            lastStartBall = startBall;
            OnBallChanged.Invoke();
        }

        /// <summary>
        /// Maps a slot offset to an even share of a turn: with 8 balls, offset 2 gives π/2.
        /// </summary>
        float getAngle(int index) {
            return ((float) index / numBalls) * Mathf.PI * 2f;
        }

        /// <summary>
        /// Points lie 4 units from the centre; the angle wrapped into −π..π sets only the lift,
        /// which peaks at 0.25 at angle 0 and is zero beyond 0.5 radians, so angle 0.3 gives y =
        /// 0.1.
        /// </summary>
        Vector3 getPosition(float angle) {
            float a = angle;
            if (angle > Mathf.PI) a -= Mathf.PI * 2;
            else if (angle < -Mathf.PI) a += Mathf.PI * 2;

            var y = Mathf.Abs(a) < .5f ? (.5f - Mathf.Abs(a)) * .5f : 0;

            var rad = 4f;

            return new Vector3(rad * Mathf.Cos(angle), y, rad * Mathf.Sin(angle));
        }
    }
}
