/*
 * Controls the player ball through each run. ResetGame puts the ball back in the claw, then three
 * coroutines lower the claw, count down and release the ball, and periodically shift the world
 * back towards the origin. Update ends the run when the ball falls or leaves the view, and turns
 * the furthest x reached into distance for BallGameState. LateUpdate moves the camera ahead at a
 * slowly rising speed. Collision and trigger callbacks play sounds, track contact and collect
 * pickups, while demo runs skip the countdown and scoring and restart at once on death.
 */
namespace IxdaBex
{
    using System.Collections;
    using UnityEngine;
    using IxdaBex.Common;

    [RequireComponent(typeof(Rigidbody))]
    [RequireComponent(typeof(MeshFilter))]
    public class BallGamePlayer : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake to the most recent instance.
        /// </summary>
        public static BallGamePlayer inst;
        public BallLibrary ballLibrary;
        /// <summary>
        /// Furthest x reached this run, including WorldOffset; it drives distance and the air-time
        /// gate.
        /// </summary>
        float bestPos = 0;
        AudioClip collisionSound;
        AudioSource collisionSource;
        AudioSource ballSound;
        public AudioClip startCountdown;
        public AudioClip startGo;
        AudioSource gameSounds;
        public string[] goMessages;
        public GameObject helpScreen;
        public Arm theClaw;
        /// <summary>
        /// A smoothed running maximum of forward speed that only grows during a run and sets how
        /// fast the camera advances.
        /// </summary>
        float maxRecordedBallSpeed;
        public float minCameraDistance;
        int pickupPoints = 0;
        float lastTouchingTime;
        bool isTouching = false;
        public float airTime = 0;
        AudioSource pickupSource;
        public RectTransform pickupZoomTo;
        Rigidbody rigidBody;
        private LevelBuilder levelBuilder;
        public Ball fixedBall = null;
        /// <summary>
        /// The inspector value of cameraSpeed, captured in Start and restored on every reset so the
        /// ramp in LateUpdate starts over.
        /// </summary>
        float startingSpeed = 0;

        public float cameraSpeed = 0.6f;
        public float cameraSpeedIncPerSecond = 0.0025f;

        bool isAlive = true;
        public float maxBallSpeedLimit = 9f;
        public float maxCameraSpeed = 0.8f;

        Vector3 originalCamPos;

        private bool IsDemoMode = true;

        /// <summary>
        /// Total x by which reCentre has shifted the world this run; adding it to a position gives
        /// the distance actually travelled.
        /// </summary>
        public float WorldOffset
        {
            get;
            private set;
        }

        public Rigidbody RigidBody
        {
            get { return this.rigidBody; }
        }

        void Awake()
        {
            inst = this;
            this.gameSounds = GetComponent<AudioSource>();
            GfxChanged();
            this.rigidBody = GetComponent<Rigidbody>();
            // Searched from the parent downwards, so the level builder must be the parent or sit
            // under it.
            this.levelBuilder = this.transform.parent.GetComponentInChildren<LevelBuilder>();    // Is the level builder a sibling?
            // Hidden until the first countDown shows it.
            this.GetComponent<MeshRenderer>().enabled = false;
            if (this.helpScreen)
            {
                this.helpScreen.SetActive(false);
            }
        }

        public void ResetGame()
        {
            // Stopping coroutines first cancels any claw, countdown or recentring left from the
            // previous run, so only one set runs at a time.
            StopAllCoroutines();
            BallGameState.instance.CountDown("");   // Reset earlier countdowns
            this.IsDemoMode = BallGameState.instance.DemoMode;
            Debug.Log("Demo Mode: " + this.IsDemoMode);
            this.WorldOffset = 0f;
            this.cameraSpeed = this.startingSpeed;
            Camera.main.transform.position = this.originalCamPos;   // Not really necessary since ball moves back to centre
            // Kinematic keeps gravity off while lowerClaw carries the ball; countDown turns
            // physics back on once the claw opens past a quarter.
            this.rigidBody.isKinematic = true;
            this.isAlive = true;
            this.levelBuilder.transform.position = Vector3.zero;
            this.bestPos = 0f;
            this.airTime = 0f;
            this.maxRecordedBallSpeed = 0;
            this.transform.localRotation = Quaternion.Euler(0f, 0f, 30f);
            this.transform.position = new Vector3(0, 5, 0);
            this.rigidBody.position = new Vector3(0, 5, 0);
            this.rigidBody.velocity = Vector3.zero; // Need this to avoid having ball spin
            this.theClaw.gameObject.SetActive(false);
            this.theClaw.openPct = 0f;
            loadBall();
            this.levelBuilder.ResetGame();
            StartCoroutine(lowerClaw());
            StartCoroutine(countDown());
            StartCoroutine(reCentre());
            Utils.ResumeTime();
            Debug.Log("RESETTING GAME");
        }

        void loadBall()
        {
            Ball b = this.fixedBall;
            // A fixedBall always wins; otherwise the selected ball is used, or a random one in
            // demo mode.
            if (b == null) {
                b = this.ballLibrary.CurrentBall;        // Load previously-selected ball 
                if (this.IsDemoMode)
                    b = this.ballLibrary.RandomBall;
            }
            // We need to build regardless, as physics properties can be damaged by a Resume
            b.Build(this.gameObject);

            this.collisionSound = b.hitSound;
            this.ballSound.clip = b.ballSound;
            this.ballSound.loop = true;
            if (this.ballSound.clip)
                this.ballSound.Play();
            else
                this.ballSound.Stop();
            this.rigidBody.mass = b.mass;
        }

        // Use this for initialization
        void Start()
        {
            UiManager.LoadPanel<UiPanel>("TitleScreenUI", true, 0f);
            // Captured once here, and every reset puts the camera back at this position.
            this.originalCamPos = Camera.main.transform.position;
            this.pickupSource = createAudioSource();
            this.collisionSource = createAudioSource();
            this.ballSound = createAudioSource();
            Common.Preferences.get(IxdaBex.Common.Preferences.Key.SfxVolume).OnChanged.AddListener(SfxVolumeChanged);
            Common.Preferences.get(IxdaBex.Common.Preferences.Key.Graphics).OnChanged.AddListener(GfxChanged);
            // startingSpeed and the audio sources are set before ResetGame because ResetGame
            // copies startingSpeed into cameraSpeed and loadBall plays through ballSound.
            this.startingSpeed = this.cameraSpeed;
            ResetGame();
            // Reset if new game no matter what, since we might have restarted the app with a partially completed game
            BallGameState.instance.OnGameStarted.AddListener(this.ResetGame); 
        }

        void GfxChanged()
        {
            // Quality levels below 3 get 30 Hz physics steps and a 30 fps target; higher levels
            // get 60 of each.
            QualitySettings.SetQualityLevel(Common.Preferences.getPreferenceValue<int>(IxdaBex.Common.Preferences.Key.Graphics), true);
            // Low gfx also uses low physics resolution - but do no go goo low as bouncing goes to crap
            if (QualitySettings.GetQualityLevel() < 3)
            {
                Time.fixedDeltaTime = 0.033333335f;     // 30Hz
                Application.targetFrameRate = 30;
            }
            else {
                Time.fixedDeltaTime = 0.016666668f;    // 60Hz
                Application.targetFrameRate = 60;
            }
        }

        void SfxVolumeChanged()
        {
            if (this.ballSound)
            {
                this.ballSound.volume = Common.Preferences.getPreferenceValue<float>(IxdaBex.Common.Preferences.Key.SfxVolume);
            }
            if (this.pickupSource)
            {
                this.pickupSource.volume = Common.Preferences.getPreferenceValue<float>(IxdaBex.Common.Preferences.Key.SfxVolume);
            }
            if (this.collisionSource)
            {
                this.collisionSource.volume = Common.Preferences.getPreferenceValue<float>(IxdaBex.Common.Preferences.Key.SfxVolume);
            }
        }

        /// <summary>
        /// Each source plays in 3D, fading linearly from full volume at 5 units to silence at 50,
        /// at the SFX volume preference.
        /// </summary>
        AudioSource createAudioSource()
        {
            AudioSource source = this.gameObject.AddComponent<AudioSource>();
            source.spatialBlend = 1f;   // 3D
            source.minDistance = 5;
            source.maxDistance = 50;
            source.rolloffMode = AudioRolloffMode.Linear;
            source.playOnAwake = false; // Must be false for PlayOneShot
            source.volume = Common.Preferences.getPreferenceValue<float>(IxdaBex.Common.Preferences.Key.SfxVolume);
            source.loop = false;
            return source;
        }

        /// <summary>
        /// Every 30 seconds of a live run, moves the camera and every Rigidbody under the parent
        /// left by the ball's x, which returns the ball to x = 0. For a ball at x = 240, everything
        /// shifts by -240 and WorldOffset grows by 240, so x plus WorldOffset still reads 240.
        /// </summary>
        IEnumerator reCentre()
        {
            const float reCentreTime = 30f;
            while (this.isAlive)
            {
                yield return new WaitForSeconds(reCentreTime);
                Vector3 subtract = new Vector3(this.rigidBody.position.x, 0, 0);
                Rigidbody[] rbs = this.transform.parent.GetComponentsInChildren<Rigidbody>();
                Camera.main.transform.position = Camera.main.transform.position - subtract;  // Adjust camera
                foreach (Rigidbody rb in rbs)
                {
                    rb.position = rb.position - subtract;
                    rb.transform.position = rb.position;
                }
                this.WorldOffset += subtract.x;
            }
        }

        /// <summary>
        /// Rebuilds the ball and reapplies the graphics settings, in line with the note in loadBall
        /// that a resume can damage physics properties.
        /// </summary>
        void OnResume()
        {
            loadBall();
            GfxChanged();
        }

        /// <summary>
        /// Shows the claw after one frame and lowers it over one second from local y 5 to 0,
        /// snapping the ball to the claw's centre each frame; halfway through, the claw is at y
        /// 2.5.
        /// </summary>
        IEnumerator lowerClaw()
        {
            yield return 0;
            this.theClaw.gameObject.SetActive(true);
            float startTime = Time.time;
            float endTime = startTime + 1f;
            while (Time.time < endTime)
            {
                this.theClaw.transform.localPosition =
                    Vector3.up * Mathf.Lerp(5f, 0f, (Time.time - startTime) / 1f);
                this.transform.position = theClaw.centre.position;
                this.rigidBody.position = transform.position;
                yield return 0;
            }
            this.theClaw.transform.localPosition = Vector3.zero;
            this.transform.position = theClaw.centre.position;
        }

        /// <summary>
        /// Moves the claw along (-1, 0.5, 0) over two seconds, ending at (-10, 5, 0), then
        /// deactivates it; Update checks for death only once the claw is inactive.
        /// </summary>
        IEnumerator raiseClaw()
        {
            float startTime = Time.time;
            float endTime = startTime + 2f;
            while (Time.time < endTime)
            {
                this.theClaw.transform.localPosition =
                    new Vector3(-1f, 0.5f, 0f) * Mathf.Lerp(0f, 10f, (Time.time - startTime) / 2f);
                yield return 0;
            }
            this.theClaw.gameObject.SetActive(false);
        }

        /// <summary>
        /// One frame after a reset the ball appears. A second later, non-demo runs count 3, 2, 1
        /// and a go message 0.6 s apart; then the claw opens and releases the ball, and finally it
        /// is raised.
        /// </summary>
        IEnumerator countDown()
        {
            yield return 0;
            this.GetComponent<MeshRenderer>().enabled = true;
            yield return new WaitForSeconds(1f);
            if (!this.IsDemoMode)
            {

                const float delay = 0.6f;
                this.gameSounds.PlayOneShot(this.startCountdown, Common.Preferences.getPreferenceValue<float>(IxdaBex.Common.Preferences.Key.SfxVolume));
                BallGameState.instance.CountDown("3");
                yield return new WaitForSeconds(delay);
                this.gameSounds.PlayOneShot(this.startCountdown, Common.Preferences.getPreferenceValue<float>(IxdaBex.Common.Preferences.Key.SfxVolume));
                BallGameState.instance.CountDown("2");
                yield return new WaitForSeconds(delay);
                this.gameSounds.PlayOneShot(this.startCountdown, Common.Preferences.getPreferenceValue<float>(IxdaBex.Common.Preferences.Key.SfxVolume));
                BallGameState.instance.CountDown("1");
                yield return new WaitForSeconds(delay);
                this.gameSounds.PlayOneShot(this.startGo, Common.Preferences.getPreferenceValue<float>(IxdaBex.Common.Preferences.Key.SfxVolume));
                BallGameState.instance.CountDown(this.goMessages[UnityEngine.Random.Range(0, this.goMessages.Length)]);
            }
            AudioSource src = this.theClaw.GetComponent<AudioSource>();
            if (src)
            {
                src.PlayOneShot(src.clip, Common.Preferences.getPreferenceValue<float>(IxdaBex.Common.Preferences.Key.SfxVolume));
            }
            // openPct grows by 4 per second, so the claw opens fully in about 0.25 s, and physics
            // is released once it passes 0.25, about 1/16 s in.
            while (this.theClaw.openPct < 1f)
            {
                yield return 0;
                this.theClaw.openPct += (Time.deltaTime * 4f);
                if (this.theClaw.openPct > 0.25f)
                {
                    this.rigidBody.isKinematic = false;
                }
            }
            // Resets cameraSpeed again, dropping whatever LateUpdate's ramp added during the
            // countdown.
            this.cameraSpeed = this.startingSpeed;
            if (!this.IsDemoMode)
            {
                yield return new WaitForSeconds(0.6f);
                BallGameState.instance.CountDown("");
                // The help screen appears only when the stored high score is under 20.
                if (SavedData.HighScore < 20)
                { // Magic number but will do for now
                    if (this.helpScreen)
                    {
                        this.helpScreen.SetActive(true);
                    }
                }
            }
            // Yielding the inner coroutine waits for the claw to finish rising.
            yield return raiseClaw();
        }

        // Update is called once per frame
        void Update()
        {
            if (Time.timeScale == 0f) {
                return;
            }
            if (this.isAlive)
            {
                bool justDied = false;
                Vector3 viewpos = Camera.main.WorldToViewportPoint(this.rigidBody.position);    // Find ball position in screen
                // Death checks wait until the claw has been deactivated at the end of raiseClaw.
                if (!(this.theClaw.isActiveAndEnabled))
                {
                    // The run ends when the ball drops below y -8 or its viewport position leaves
                    // -0.05 to 1.05 on either axis.
                    if (
                        this.transform.position.y < -8f ||
                        viewpos.x < -0.05f || viewpos.x > 1.05f ||  // Give a little room offscreen for some reason
                        viewpos.y < -0.05f || viewpos.y > 1.05f
                        )
                    {
                        this.isAlive = false;
                        // Stopped first, so that the sound a demo reset starts keeps playing.
                        this.ballSound.Stop();
                        // Real runs go through the end-game sequence, while demo runs restart
                        // immediately with a fresh demo.
                        if (!this.IsDemoMode)
                            StartCoroutine(endGameSequence());
                        else
                            ResetGame();
                        justDied = true;
                    }

                }
                if (!justDied && !this.IsDemoMode)
                {
                    if (this.transform.position.y > 0 )
                    {
                        // Progress counts only while the ball is above y 0. For example, a bestPos
                        // of 45 gives a distance of 45 / 3 - 5 = 10. Only a larger distance is
                        // pushed, because each GameDistance change is also added to the points.
                        this.bestPos = Mathf.Max(this.bestPos, this.transform.position.x + this.WorldOffset);
                        int distance = (int)((this.bestPos / 3f) - 5f);  // 3 is patchPeriod from ProceduralPatches
                        if (distance > BallGameState.instance.GameDistance)
                        {
                            BallGameState.instance.GameDistance = distance;
                        }
                    }
                }
                // Air time accrues while the last physics step saw no contact, once bestPos has
                // passed 5.
                if (!this.isTouching && (this.bestPos > 5f))
                {
                    this.airTime += Time.deltaTime;
                }
                else
                {
                    // While touching, or before bestPos passes 5, gaps over 0.5 s since the last
                    // contact are logged and the contact time is stamped.
                    float airGap = Time.time - this.lastTouchingTime;
                    if (airGap > 0.5)
                    {
                        Debug.Log("Air time: " + airGap);
                    }
                    this.lastTouchingTime = Time.time;
                }

            }
        }

        /// <summary>
        /// Records the game's results first, then opens the end-game screen one frame later.
        /// </summary>
        IEnumerator endGameSequence()
        {
            Debug.Log("END GAME SEQUENCE");
            BallGameState.instance.EndGame();
            yield return null;
            BallGameUI.openEndGame();
        }

        /// <summary>
        /// Physics callbacks run after FixedUpdate in each step, so clearing the flag here leaves
        /// isTouching true only if the latest step reported a contact.
        /// </summary>
        void FixedUpdate()
        {
            this.isTouching = false;
        }

        void OnCollisionStay(Collision collision)
        {
            this.isTouching = true;
        }

        void LateUpdate()
        {
            float ballSpeed = this.rigidBody.velocity.x;
            // Lerping 0.5% per frame towards the larger of the current value and the ball's speed
            // makes it rise slowly and never fall: a recorded 4 with a ball speed of 8 becomes
            // 4.02.
            this.maxRecordedBallSpeed = Mathf.Lerp(this.maxRecordedBallSpeed, Mathf.Max(this.maxRecordedBallSpeed, ballSpeed), 0.005f);
            float speed = Mathf.Min(this.maxBallSpeedLimit, this.maxRecordedBallSpeed);
            Vector3 camPos = Camera.main.transform.position;
            camPos.x += speed * this.cameraSpeed * Time.deltaTime;
            // The camera never falls behind the ball's x plus minCameraDistance.
            if (camPos.x < this.transform.position.x + this.minCameraDistance)
            {
                camPos.x = transform.position.x + this.minCameraDistance;
            }
            Camera.main.transform.position = camPos;

            // With the defaults, 0.6 rising by 0.0025 per second reaches 0.8 after 80 seconds.
            if (this.cameraSpeed < this.maxCameraSpeed)
            {
                this.cameraSpeed += (this.cameraSpeedIncPerSecond * Time.deltaTime);
            }
        }

        void OnCollisionEnter(Collision collision)
        {
            this.isTouching = true;
            // Impact strength is the closing speed along the first contact normal times the mass.
            // Above 20, it plays the hit sound at a volume of force / 100 (40 gives 0.4) and
            // broadcasts BallCollision with the force.
            float colforce = Vector3.Dot(collision.contacts[0].normal, collision.relativeVelocity) * this.rigidBody.mass;
            if (colforce > 20f)
            {
                float volume = colforce / 100f;
                this.collisionSource.PlayOneShot(this.collisionSound, volume);
                gameObject.BroadcastMessage("BallCollision", colforce, SendMessageOptions.DontRequireReceiver);
            }
        }

        void OnTriggerEnter(Collider collider)
        {
            Pickup pickup = collider.GetComponentInParent<Pickup>();
            if (pickup)
            {
                if (pickup.PickupSound)
                {
                    this.pickupSource.PlayOneShot(pickup.PickupSound);
                }
                if (pickup.points > 0)
                {
                    // Bonus points and coins go through BallGameState's setters, so they count
                    // towards points and achievements only outside demo mode.
                    BallGameState.instance.GameBonusPoints += pickup.points;
                }
                if (pickup.type == Pickup.Type.Coin)
                {
                    BallGameState.instance.GameCoins += 1; // I suppose we could get more for some pickups
                }
                if (pickup.type != Pickup.Type.SpeedZone)
                {
                    // A collected pickup flies off towards pickupZoomTo and hides itself.
                    pickup.zoomTo(this.pickupZoomTo.position, 1f);
                }
            }
        }
    }
}
