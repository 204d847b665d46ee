/*
 * Runs a wave-based catching game. A once-per-second tick coroutine counts down the wave timer, a
 * spawn coroutine releases flyers at fixed intervals, and screen taps are raycast to shoot a web
 * at a flyer, reel it in, spin the spider from the floor or open a box. Score, wave count,
 * remaining time and spawns left live in this singleton and are pushed to a Scaleform movie as
 * pipe-separated strings when one exists. StartGame resets counters and calls TriggerWavePopup to
 * size the wave, and TriggerWave starts spawning. The tick then either ends the game on timeout
 * or, once every flyer is gone, runs the clear-wave bonus, which pauses and shows the next wave
 * card. EndGame stops spawning, saves the high score and shows the score card.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

public class TRUController : BaseObject
{
    /// <summary>
    /// Stored in _lastEndCondition and shown as the reason in the game-over window. _Tick raises
    /// TimeOut and _SpawnWave raises TooManyFlies.
    /// </summary>
    public enum EndGameCondition {TimeOut, TooManyFlies, Quit};
    /// <summary>
    /// The enum name is sent as the last field of the popup string.
    /// </summary>
    public enum PopupType {BIG, SMALL};

    #region Sounds
    /// <summary>
    /// Keys passed to UISoundPlayer.PlaySound.
    /// </summary>
    public const string DEPLOY_WEB_SOUND = "TRUDeployWeb";
    public const string WEB_BREAK_SOUND = "TRUTargetMiss";
    public const string TARGET_MISS_SOUND = "TRUTargetMiss";
    public const string SCORE_SOUND = "TRUScore";
    public const string REEL_IN_SOUND = "TRUReelWeb";
    public const string GAME_OVER = "TRUGameOver";
    public const string TIME_BEEP = "TRUBeep";
    #endregion

    /// <summary>
    /// Key under which the high score is read from and written to player data.
    /// </summary>
    public const string HIGH_SCORE = "TRUHighScore";
    public const bool USE_DEBUG_UI = false;
    /// <summary>
    /// When true, the timer reaching zero ends the game. When false, the tick shows the next wave
    /// card instead.
    /// </summary>
    public static bool CLEAR_WAVE_OR_LOOSE = true;


    #region Singleton
    private static TRUController _instance;
    /// <summary>
    /// Returns the cached controller, or else searches for the first one active in the hierarchy.
    /// Returns null if none is active. OnDestroy clears the cache so the next call searches again.
    /// </summary>
    public static TRUController instance
    {
        get
        {
            if (_instance != null)
            {
                return _instance;
            }

            TRUController[] all = FindObjectsOfType(typeof(TRUController)) as TRUController[];

            foreach (TRUController obj in all)
            {
                if (obj.gameObject.activeInHierarchy)
                {
                    _instance = obj;
                    break;
                }
            }

            return _instance;
        }
    }
    #endregion

    #region Properties
    /// <summary>
    /// Set by Pause and Resume. While true, _Tick and _SpawnWave keep looping but skip their work.
    /// </summary>
    public bool paused { get; private set; }
    public int highScore { get; private set; }
    public int score { get; private set; }
    public bool isBossWave { get; private set; }
    public bool gameActive { get; private set; }
    public int bossWaveInterval { get; private set; }
    public int waveCount { get; private set; }
    /// <summary>
    /// Counted down one second per tick by _Tick and drained to zero by the clear-wave bonus.
    /// </summary>
    public float remainingTime { get; private set; }
    /// <summary>
    /// Serves both as the wave size edited in the settings window and as the live counter that
    /// _SpawnWave decrements. TriggerWavePopup resets it to _initWaveSize for each wave.
    /// </summary>
    public int spawnsRemaining { get; private set; }
    /// <summary>
    /// Number of waves over which the wave time shrinks from its maximum to its minimum.
    /// </summary>
    public int waveDelayDecaySpan { get; private set; }
    public float bossDifficultyMod { get; private set; }
    public int pointsPerFly { get; private set; }
    public int pointsPerMoth { get; private set; }
    /// <summary>
    /// After a successful spawn, the game ends once the active flyer count reaches this value.
    /// </summary>
    public int maxFlies { get; private set; }
    #endregion

    #region Scene
    public GameObject timerBillboard;
    public SpriteSheetAnimator timerSprites;
    #endregion

    #region Effects
    public ParticleSystem scoreParticles;
    #endregion

    #region Settings
    public float captureRange = 4.5f;
    public float captureAngle = 45f;
    public float flyerEscapeDistanceMod;
    public float flyerEscapeStrength;
    public float tensionModifier;
    public float reelStrength;
    public float reelDuration;
    public float breakingPoint;
    public float tensionTime;
    public float rotationSpeed;
    public float timePerFly;
    public float delayBetweenSpawns;
    /// <summary>
    /// Points added for each second left when a wave is cleared.
    /// </summary>
    public int bonusScorePerSecond;
    #endregion

    #region UI
    private EndGameCondition _lastEndCondition;
    /// <summary>
    /// Maximum raycast distance for taps.
    /// </summary>
    private const float RAY_DIST = 256f;
    private int _buttonHeight = 32;
    private bool _spinningControlActive;
    private Vector3 _prevControlPos;
    /// <summary>
    /// Latches true once the finger has moved at least 0.01 of the viewport width from the tap
    /// point, so small jitter doesn't rotate the spider.
    /// </summary>
    private bool _movedEnough;
    private bool _settingsWindow;
    private FFRect _settingsRect;
    private GUIStyle _centerStyle1;
    private GUIStyle _centerStyle2;
    private bool _gameOver;
    #endregion

    private int _initWaveSize;
    /// <summary>
    /// Set when a flyer spawns and cleared by the bonus coroutine. The wave-clear check in _Tick
    /// therefore fires only after this wave has spawned something.
    /// </summary>
    private bool _canTriggerWaveClear;
    private bool _bossSpawned;
    /// <summary>
    /// Reset in StartGame and set whenever the score passes the stored high score. Passed to the
    /// score card.
    /// </summary>
    private bool _isNewHighScore;

    #region Built-in
    /// <summary>
    /// Starts the tick coroutine, which runs for the controller's lifetime. Then builds the GUI
    /// styles, sets the default tuning values and loads the saved high score.
    /// </summary>
    protected override void CustomAwake()
    {
        base.CustomAwake();

        Debug.Log("TRUController.Awake() called");

        StartCoroutine(_Tick());

        // adjust window to scale on zoom
        _settingsRect = new FFRect(0f, 0f, Screen.width * 0.5f, Screen.height);
        // A rectangle half the screen wide and full height, centred on the screen.
        _settingsRect.CenterOn(Screen.width * 0.5f, Screen.height*0.5f);

        _centerStyle1 = new GUIStyle();
        _centerStyle1.fontSize = 16;
        _centerStyle1.normal.textColor = Color.white;
        _centerStyle1.alignment = TextAnchor.MiddleCenter;

        _centerStyle2 = new GUIStyle();
        _centerStyle2.fontSize = 24;
        _centerStyle2.normal.textColor = Color.white;
        _centerStyle2.alignment = TextAnchor.MiddleCenter;

        spawnsRemaining = 5;
        pointsPerFly = 5;
        pointsPerFly = 100;
        pointsPerMoth = 500;
        // With the wave size of 5 set above, this gives 10.
        maxFlies = 2*spawnsRemaining;
        timePerFly = 10f;
        waveDelayDecaySpan = 12;
        remainingTime = 60f;
        bossWaveInterval = 5;
        bossDifficultyMod = 1.15f;

        if (Util.IsRetinaDisplay())
        {
            // Buttons are made three times taller on retina displays so they stay tappable.
            _buttonHeight *= 3;
        }

        Debug.Log("TRUController.Awake() complete.");

        // Mathf.Max turns a negative stored value into 0.
        highScore = Mathf.Max(Player.instance.data.GetInt(HIGH_SCORE), 0);

        score = 0;

        // test fly counts
        for (int i=0; i<waveDelayDecaySpan; i++)
        {
            // Logs the time TriggerWavePopup would give each wave index up to the decay span;
            // nothing is stored. Example with wave size 5, 10 s per fly and a 1 s spawn delay: min
            // 6*2.75 = 16.5, max 50, and index 6 gives ceil(lerp(50, 16.5, 0.5)) = 34.
            float minTime = (spawnsRemaining+1) * (delayBetweenSpawns*2.75f);
            float maxTime = spawnsRemaining * timePerFly;
            float waveTime = Mathf.CeilToInt(Mathf.Lerp(maxTime, minTime, Mathf.Clamp01((float)i / (float)waveDelayDecaySpan)));

            Debug.Log("Wave " + i + " Min: " + minTime + "   max: " + maxTime + "  Current: " + waveTime);
        }

        TRUFlyer.Genocide();
    }


    /// <summary>
    /// Only the first touch is read. A new touch goes to _Tap, which may switch on spin control if
    /// it hits the floor.
    /// </summary>
    protected override void CustomUpdate()
    {
        base.CustomUpdate();

        // HANDLE TOUCH

        if (Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Began)
        {            
            _Tap(Util.ScreenToViewport(Input.touches[0].position));
        }

        // While spin control is on, a moving or held finger rotates the spider and a lifted finger
        // ends the spin.
        if (_spinningControlActive && Input.touchCount > 0)
        {
            if (Input.touches[0].phase == TouchPhase.Moved || Input.touches[0].phase == TouchPhase.Stationary)
            {
                _UpdateSpinControl(Util.ScreenToViewport(Input.mousePosition));
            }
            else if (Input.touches[0].phase == TouchPhase.Ended)
            {
                _EndSpinControl();
            }
        }
    }


    /// <summary>
    /// Clearing the static lets the instance getter find a new controller. It also clears the game
    /// UI in the movie.
    /// </summary>
    private void OnDestroy()
    {
        _instance = null;

        if (ScaleformMovie.instance != null)
        {
            ScaleformMovie.instance.CallMovieMethod("ClearTRUGameUI", string.Empty);
        }
    }
    #endregion
    

    #region UI
    /// <summary>
    /// GUI window callback. After a game ends it shows the reason, and Restart only clears
    /// _gameOver to return to the tuning view. Otherwise each _StepGroup row edits its field in
    /// place on every GUI pass.
    /// </summary>
    public void SettingsWindow(int windowID)
    {
        if (_gameOver)
        {
            GUILayout.Label(": GAME OVER :", _centerStyle2);
            GUILayout.Label("Reason: " + _lastEndCondition.ToString(), _centerStyle2);

            GUILayout.Space(64f);

            if (GUILayout.Button("Restart"))
            {
                _gameOver = false;
            }
        }
        else
        {
            GUILayout.Space(32f);

            spawnsRemaining = (int)_StepGroup(spawnsRemaining, 5f, "Wave Size");
            delayBetweenSpawns = _StepGroup(delayBetweenSpawns, 0.5f, "Spawn Delay (Seconds)");
            timePerFly = _StepGroup(timePerFly, 1f, "Wave time per fly");
            waveDelayDecaySpan = (int)_StepGroup(waveDelayDecaySpan, 1f, "Waves until spawning is continuous");
            bossWaveInterval = (int)_StepGroup(bossWaveInterval, 1f, "Boss wave interval");
            bossDifficultyMod = _StepGroup(bossDifficultyMod, 0.05f, "Boss Strength Modifier");

            GUILayout.Space(32f);
            
            pointsPerFly = (int)_StepGroup(pointsPerFly, 50f, "Points Per Fly");
            pointsPerMoth = (int)_StepGroup(pointsPerMoth, 50f, "Points Per Moth");

            GUILayout.Space(32f);

            maxFlies = (int)_StepGroup(maxFlies, 1f, "Max flies until lose");

            GUILayout.Space(64f);


            // check for between spawns time less than wave clear time

            if (GUI.changed && timePerFly < delayBetweenSpawns * spawnsRemaining)
            {
                timePerFly = delayBetweenSpawns * (spawnsRemaining + 1);
            }

            // The button only starts a game when the wave size, decay span and time per fly are
            // all positive.
            if (GUILayout.Button("Start Game", GUILayout.Height(_buttonHeight)) && spawnsRemaining > 0 && waveDelayDecaySpan > 0 && timePerFly > 0)
            {
                StartGame(remainingTime, spawnsRemaining);

                _settingsWindow = false;
            }
        }

    }


    /// <summary>
    /// The first wave gets wave size times time per fly, e.g. 5*10 = 50 seconds.
    /// </summary>
    public void StartGameFromScaleform()
    {
        StartGame(spawnsRemaining * timePerFly, spawnsRemaining);
    }


    public void UpdateScore()
    {
        if (ScaleformMovie.instance != null)
        {
            ScaleformMovie.instance.CallMovieMethod("UpdateTRUData", score.ToString());
        }
    }


    /// <summary>
    /// Clears the capture counts and the new-high-score flag, then shows the first wave card. This
    /// does not reset score; RestartGame does that.
    /// </summary>
    public void StartGame(float initialTime, int initialWaveSize)
    {
        if (ScaleformMovie.instance != null)
        {
            ScaleformMovie.instance.CallMovieMethod(
                "ShowTRUScoreBoard", string.Empty); 
        }

        TRUSpider.ResetCaptureCount();

        _isNewHighScore = false;

        waveCount = 0;
        _initWaveSize = initialWaveSize;

        TriggerWavePopup();

        // Assigned after TriggerWavePopup, so this value replaces the time that call computed and
        // sent to the wave card.
        remainingTime = initialTime;
    }


    /// <summary>
    /// Starts each wave: bumps the counter, resets the spawn count and computes the time limit.
    /// Nothing spawns until TriggerWave runs.
    /// </summary>
    public void TriggerWavePopup()
    {
        waveCount++;

        // Every bossWaveInterval-th wave is a boss wave, e.g. waves 5, 10 and 15 with an interval
        // of 5. The interval must not be zero, because integer modulo by zero throws.
        isBossWave = waveCount % bossWaveInterval == 0;

        spawnsRemaining = _initWaveSize;

        // calculate wave time
        float minTime = (spawnsRemaining+1) * (delayBetweenSpawns*2.75f);
        float maxTime = spawnsRemaining * timePerFly;
        // Lerps from maxTime toward minTime as waveCount approaches the decay span, clamps it
        // there, and rounds up to whole seconds. With max 50 and min 16.5 over 12 waves, wave 1
        // gets ceil(47.21) = 48, and every wave from 12 on gets 17.
        remainingTime = Mathf.CeilToInt(Mathf.Lerp(maxTime, minTime, Mathf.Clamp01((float)waveCount / (float)waveDelayDecaySpan)));

        if (ScaleformMovie.instance != null)
        {
            // Fields: wave number, wave size, time with " secs", and YES or NO for a boss wave.
            ScaleformMovie.instance.CallMovieMethod(
                "ShowTRUWaveCard", 
                waveCount.ToString() + "|" + spawnsRemaining + "|" + remainingTime + " secs|" + (isBossWave ? "YES":"NO"));
        }
    }


    /// <summary>
    /// Resumes first, because the clear-wave bonus leaves the game paused.
    /// </summary>
    public void TriggerWave()
    {
        if (paused)
        {
            Resume();
        }

        gameActive = true;

        // Started by name so that EndGame can stop it with StopCoroutine using the same string.
        StartCoroutine("_SpawnWave", delayBetweenSpawns);

        HideTimerCountdown();
    }


    /// <summary>
    /// Deactivates play, dismisses flyers, reopens the settings window in game-over mode, stops
    /// spawning, saves the high score and shows the score card.
    /// </summary>
    public void EndGame(EndGameCondition reason)
    {
        _lastEndCondition = reason;
        gameActive = false;

        TRUFlyer.DismissAll();

        // open settings
        _settingsWindow = true;
        _gameOver = true;


        // end spawn wave
        StopCoroutine("_SpawnWave");


        // save high score
        SaveHighScore();
        Debug.Log("high score is: " + highScore);

        // show scorecard
        if (ScaleformMovie.instance != null)
        {
            ScaleformMovie.instance.TriggerTRUScoreCard(
                TRUSpider.fliesCaptured, 
                TRUSpider.mothsCaptured, 
                waveCount, 
                score, 
                highScore,
                _isNewHighScore);
        }
    }


    public void SaveHighScore()
    {
        // Saves highScore, which AwardScore and the bonus keep at the best score, not the current
        // score.
        Player.instance.data.SetData(HIGH_SCORE, highScore);
    }


    /// <summary>
    /// Adds points, updates the high score, and shows a popup over the spider along with particles
    /// and a sound.
    /// </summary>
    public void AwardScore(int points)
    {
        Vector3 popupPos = Camera.main.WorldToViewportPoint(TRUSpider.instance.transform.position);

        // Viewport y grows upward. Flipping it makes 0 the top edge, matching the popup positions
        // used elsewhere, such as 0.3 for WAVE CLEARED.
        popupPos.y = 1f - popupPos.y;

        score += points;

        if (score > highScore)
        {
            _isNewHighScore = true;
            highScore = score;
            Debug.Log("New high score set to: " + score);
        }

        UpdateScore();

        TriggerPopup(PopupType.SMALL, popupPos, "+" + points);

        if (scoreParticles != null)
        {
            scoreParticles.Play();
        }

        UISoundPlayer.PlaySound(TRUController.SCORE_SOUND);
    }
    #endregion


    public void ShowSettings()
    {
        _settingsWindow = true;
    }


    /// <summary>
    /// Sends "x|y|text|type" to the movie, or only logs the popup when no movie exists.
    /// </summary>
    public void TriggerPopup(PopupType type, Vector3 viewportCoords, string text)
    {
        if (ScaleformMovie.instance != null)
        {
            ScaleformMovie.instance.CallMovieMethod(
                "TriggerTRUPopup", viewportCoords.x 
                + "|" + viewportCoords.y 
                + "|" + text 
                + "|" + type.ToString());
        }
        else
        {
            Debug.Log("POPUP_" + type.ToString() + ": " + text);
        }
    }


    public void TriggerFlashingText(float x, float y, string text, float speed)
    {
        if (ScaleformMovie.instance != null)
        {
            ScaleformMovie.instance.CallMovieMethod("SetFlashingText", 
                                                    x 
                                                  + "|" + y 
                                                  + "|" + text 
                                                  + "|" + speed);
        }
    }


    /// <summary>
    /// The immediate flag is sent as YES or NO.
    /// </summary>
    public void StopFlashingText(bool immediate = false)
    {
        if (ScaleformMovie.instance != null)
        {
            ScaleformMovie.instance.CallMovieMethod("KillFlashingText", 
                immediate ? "YES":"NO");
        }
    }


    /// <summary>
    /// Clears both the fullscreen countdown text and the 3D timer billboard.
    /// </summary>
    public void HideTimerCountdown()
    {
        if (ScaleformMovie.instance != null)
        {
            ScaleformMovie.instance.CallMovieMethod("SetFullscreenTimerText", 
                string.Empty);
        }

        if (timerBillboard != null && timerBillboard.activeInHierarchy)
        {
            timerBillboard.SetActive(false);
        }
    }


    /// <summary>
    /// Freezes flyers and the spider. The fullscreen countdown is visible only in the last five
    /// seconds, so it is cleared only then.
    /// </summary>
    public void Pause()
    {
        Debug.Log("Pausing TRU Game.");

        paused = true;

        TRUFlyer.PauseFlyers();

        TRUSpider.instance.Pause();

        if (ScaleformMovie.instance != null && remainingTime <= 5 && remainingTime > 0)
        {
            ScaleformMovie.instance.CallMovieMethod("SetFullscreenTimerText", string.Empty);
        }
    }


    public void Resume()
    {
        Debug.Log("Resuming TRU Game.");

        paused = false;

        TRUFlyer.ResumeFlyers();

        // Puts back the countdown that Pause cleared, showing the current seconds.
        if (ScaleformMovie.instance != null && remainingTime <= 5 && remainingTime > 0)
        {
            ScaleformMovie.instance.CallMovieMethod("SetFullscreenTimerText", remainingTime.ToString());
        }
    }


    /// <summary>
    /// Resets the wave size first, so StartGameFromScaleform computes the time from the initial
    /// size rather than a leftover count.
    /// </summary>
    public void RestartGame()
    {
        SaveHighScore();

        waveCount = 0;
        score = 0;

        spawnsRemaining = _initWaveSize;

        StartGameFromScaleform();
    }


    #region Game
    /// <summary>
    /// Counts down from 8. Steps 7 and 6 pass without waiting; steps 5 to 1 each beep, show the
    /// number and wait one second; then the display is cleared.
    /// </summary>
    private IEnumerator _TimerTest()
    {
        float t = 8;

        while (t > 0)
        {
            t--;

            if (t <= 5 && t > 0)
            {
                if (timerBillboard != null && !timerBillboard.activeInHierarchy)
                {
                    timerBillboard.SetActive(true);

                    if (timerSprites != null)
                    {
                        timerSprites.SetFrame(0);
                    }
                }

                UISoundPlayer.PlaySound(TRUController.TIME_BEEP);

                if (ScaleformMovie.instance != null)
                {
                    ScaleformMovie.instance.CallMovieMethod("SetFullscreenTimerText", t.ToString());
                }

                yield return new WaitForSeconds(1f);
            }
        }

        if (ScaleformMovie.instance != null)
        {
            ScaleformMovie.instance.CallMovieMethod("SetFullscreenTimerText", string.Empty);
        }

        if (timerBillboard != null && timerBillboard.activeInHierarchy)
        {
            timerBillboard.SetActive(false);
        }
    }
    #endregion


    /// <summary>
    /// Shows flashing BOSS WAVE text for three seconds.
    /// </summary>
    private IEnumerator _BossWaveFlash()
    {
        TriggerFlashingText(0.5f, 0.2f, "BOSS WAVE", 0.3f);

        yield return new WaitForSeconds(3f);

        StopFlashingText();
    }


    /// <summary>
    /// Adds up frame time while unpaused and spawns at most one flyer per frame. Subtracting the
    /// delay instead of zeroing it carries the remainder forward: with a 0.5 s delay and 0.3 s
    /// frames, the total goes 0.3, 0.6, spawn, then 0.1.
    /// </summary>
    private IEnumerator _SpawnWave(float delay)
    {
        float elapsed = 0;

        while (spawnsRemaining > 0)
        {
            if (!paused)
            {
                elapsed += Time.deltaTime;

                if (elapsed >= delay)
                {
                    elapsed -= delay;

                    // Boss waves spawn moths; other waves spawn flies.
                    TRUFlyer newFlyer = isBossWave ? TRUFlyer.CreateMoth(_transform) : TRUFlyer.CreateFly(_transform);

                    _canTriggerWaveClear = true;

                    // A spawn is used up even when creation fails. The flyer limit is only checked
                    // on success.
                    spawnsRemaining--;

                    if (newFlyer != null)
                    {
                        if (TRUFlyer.activeFlyerCount >= maxFlies)
                        {
                            EndGame(EndGameCondition.TooManyFlies);
                        }
                    }
                    else
                    {
                        Debug.Log("FAILED TO GENERATE FLYER");
                    }
                }
            }

            yield return null;
        }
    }


    /// <summary>
    /// Loops once per second for the controller's lifetime, and does work only while a game is
    /// active and unpaused.
    /// </summary>
    private IEnumerator _Tick()
    {
        while (true)
        {
            if (gameActive && !paused)
            {
                remainingTime--;

                // During the last five seconds it shows the billboard, beeps and shows the seconds
                // on screen.
                if (remainingTime <= 5 && remainingTime > 0)
                {
                    if (timerBillboard != null && !timerBillboard.activeInHierarchy)
                    {
                        timerBillboard.SetActive(true);

                        if (timerSprites != null)
                        {
                            timerSprites.SetFrame(0);
                        }
                    }

                    UISoundPlayer.PlaySound(TRUController.TIME_BEEP);

                    if (ScaleformMovie.instance != null)
                    {
                        ScaleformMovie.instance.CallMovieMethod("SetFullscreenTimerText", remainingTime.ToString());
                    }
                }

                // Exact comparison. Wave times from TriggerWavePopup are whole numbers, so
                // stepping by one lands on 0.
                if (remainingTime == 0)
                {
                    HideTimerCountdown();

                    if (TRUController.CLEAR_WAVE_OR_LOOSE)
                    {
                        EndGame(EndGameCondition.TimeOut);
                        UISoundPlayer.PlaySound(TRUController.GAME_OVER);
                    }
                    else
                    {
                        TriggerWavePopup();
                    }
                }
                else if (TRUFlyer.activeFlyerCount == 0 && spawnsRemaining == 0 && _canTriggerWaveClear)
                {
                    StartCoroutine(_ClearWaveBonusScore());
                }

                UpdateScore();
            }

            yield return new WaitForSeconds(1f);
        }
    }


    /// <summary>
    /// Shows the opening four seconds after a box is opened.
    /// </summary>
    private IEnumerator _DelayGameStart()
    {
        yield return new WaitForSeconds(4f);

        if (ScaleformMovie.instance != null)
        {
            ScaleformMovie.instance.CallMovieMethod("ShowTRUOpening", string.Empty);
        }
    }


    /// <summary>
    /// Pauses play, which stops the tick and spawning, then turns each remaining second into
    /// bonusScorePerSecond points at 0.05 s per step. Example: 12 seconds left gives 12 popups over
    /// 0.6 s. It then shows the next wave card, and play stays paused until TriggerWave.
    /// </summary>
    private IEnumerator _ClearWaveBonusScore()
    {
        Pause();

        HideTimerCountdown();

        TriggerPopup(PopupType.BIG, new Vector3(0.5f, 0.3f, 0), "WAVE CLEARED");

        // Cleared so the wave-clear check can't fire again for this wave.
        _canTriggerWaveClear = false;

        yield return new WaitForSeconds(2f);

        TriggerFlashingText(0.5f, 0.2f, "TIME BONUS", 1.5f);

        while (remainingTime > 0)
        {
            remainingTime--;

            score += bonusScorePerSecond;

            if (score > highScore)
            {
                _isNewHighScore = true;
                highScore = score;
                Debug.Log("New high score set to: " + score);
            }

            UISoundPlayer.PlaySound(TRUController.SCORE_SOUND);

            UpdateScore();

            float xOff = UnityEngine.Random.Range(-0.1f, 0.1f);
            float yOff = UnityEngine.Random.Range(-0.1f, 0.1f);

            TriggerPopup(PopupType.SMALL, new Vector3(0.5f + xOff, 0.5f + yOff, 0), "+" + bonusScorePerSecond);

            yield return new WaitForSeconds(0.05f);
        }

        StopFlashingText();

        yield return new WaitForSeconds(1.5f);

        TriggerWavePopup();
    }


    /// <summary>
    /// The horizontal viewport change is scaled by Rad2Deg and rotationSpeed into degrees about the
    /// up axis. Example: 0.05 with speed 1 turns about 2.86 degrees, and moving left gives a
    /// positive angle.
    /// </summary>
    private void _UpdateSpinControl(Vector3 viewportCoords)
    {
        // delta theta
        float dif = _prevControlPos.x - viewportCoords.x;

        _movedEnough = _movedEnough || Mathf.Abs(dif) >= 0.01f;

        // Before the threshold is reached, the previous position stays at the tap point, so the
        // 0.01 is measured from where the touch started.
        if (_movedEnough)
        {
            TRUSpider.instance.transform.Rotate(Vector3.up, dif * Mathf.Rad2Deg * rotationSpeed);
            _prevControlPos = viewportCoords;
        }

        TRUSpider.instance.StartWalking();
    }


    private void _EndSpinControl()
    {
        TRUSpider.instance.StopWalking();
        _spinningControlActive = false;

        Debug.Log("SPIN ENDED");
    }


    /// <summary>
    /// Checks the hit in order. A flyer is handled only when no web line is active. A spider is
    /// handled only when one is active. Anything else can start spinning from the floor or open an
    /// unopened box.
    /// </summary>
    private void _Tap(Vector3 viewportCoords)
    {
        RaycastHit hit = new RaycastHit();

        if (Physics.Raycast(Camera.main.ViewportPointToRay(viewportCoords), out hit, RAY_DIST))
        {
            Debug.Log("Tap");

            TRUFlyer flyer = hit.transform.GetComponent<TRUFlyer>();

            if (flyer != null && !WebLine.isActive)
            {
                Debug.Log("Fly tap");

                if (TRUSpider.instance.CanShoot(flyer.transform))
                {
                    UISoundPlayer.PlaySound(DEPLOY_WEB_SOUND);

                    TRUSpider.instance.ShootWebLine(flyer);
                }
                else
                {
                    UISoundPlayer.PlaySound(TRUController.TARGET_MISS_SOUND);
                }
            }
            else
            {
                TRUSpider spider = hit.transform.GetComponent<TRUSpider>();

                if (spider != null && WebLine.isActive)
                {
                    Debug.Log("Spider tap");

                    TRUSpider.instance.webLine.ReelIn();

                    UISoundPlayer.PlaySound(REEL_IN_SOUND);
                }
                else
                {
                    if (hit.transform.CompareTag("Floor"))
                    {
                        Debug.Log("Floor tap");

                        _spinningControlActive = true;
                        _movedEnough = false;

                        // Spinning starts from the viewport position of the floor hit point.
                        _prevControlPos = Camera.main.WorldToViewportPoint(hit.point);
                    }

                    // check box taps

                    TRUBox box = hit.transform.GetComponent<TRUBox>();

                    if (box != null && !box.open)
                    {
                        Debug.Log("Box tap");

                        box.OpenBox();

                        // The collider is switched off so the same box can't be tapped again.
                        hit.transform.collider.enabled = false;

                        StartCoroutine(_DelayGameStart());
                    }
                }
            }
        }
    }


    /// <summary>
    /// Returns the angle in radians of the step from v1 to v2 in the XY plane, from -π to π.
    /// </summary>
    private float _GetTheta(Vector3 v1, Vector3 v2)
    {
        float dx = v2.x - v1.x;
        float dy = v2.y - v1.y;

        return Mathf.Atan2(dy, dx);

    }


    /// <summary>
    /// Formats as zero-padded minutes and seconds, e.g. 125.7 gives "02:05".
    /// </summary>
    private string _FormatTime(float remainingSeconds)
    {
        int minutes = Mathf.FloorToInt(remainingSeconds / 60f);
        int seconds = Mathf.FloorToInt(remainingSeconds - minutes * 60);

        return (minutes < 10 ? "0" + minutes : minutes.ToString()) + ":" + (seconds < 10 ? "0" + seconds : seconds.ToString());
    }


    /// <summary>
    /// Draws a label with − and + buttons and returns the value moved by one step if a button was
    /// clicked this pass. There is no clamping, so values can go to zero or below. Callers that
    /// cast to int truncate the result.
    /// </summary>
    private float _StepGroup(float value, float step, string label)
    {
        GUILayout.Space(10f);

        GUILayout.Label(label, _centerStyle1);
        GUILayout.BeginHorizontal();

        if (GUILayout.Button("-", GUILayout.Width(60f), GUILayout.Height(_buttonHeight)))
        {
            value -= step;
        }
        
        GUILayout.Label(value.ToString(), _centerStyle2);
        
        if (GUILayout.Button("+", GUILayout.Width(60f), GUILayout.Height(_buttonHeight)))
        {
            value += step;
        }

        GUILayout.EndHorizontal();

        return value;
    }
}
