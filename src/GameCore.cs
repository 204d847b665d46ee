/*
 * Base controller for the app. On awake it records the screen state and initialises
 * ApplicationInfo if needed. Each update raises OnResolutionChanged when the width, height or
 * fullscreen flag differ from the recorded values, then counts down registered delayed actions and
 * runs each one once when its time is up. It also forwards Unity's pause and quit callbacks as
 * events, pauses play by zeroing Time.timeScale and restoring it later, and parses a key=value
 * config file into ConfigData.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Xml.Serialization;

public class GameCore : BaseObject
{
    /// <summary>
    /// CustomUpdate lowers delay in place each frame and removes the entry once it has been
    /// invoked.
    /// </summary>
    internal class DelayedAction
    {
        internal float delay;
        internal Action action;

        internal DelayedAction(Action cAction, float cDelay)
        {
            action = cAction;
            delay = cDelay;
        }
    }

    public string projectName = "UnnamedProject";

    public event Action<Resolution, bool> OnResolutionChanged;
    public event Action ApplicationPaused;
    public event Action ApplicationResumed;
    public event Action ApplicationQuit;

    public bool isPaused { get; private set; }
    /// <summary>
    /// Holds the time scale that was in effect before PauseGame, so that ResumeGame can restore it.
    /// </summary>
    protected float _prePauseTimeScale { get; private set; }

    private List<DelayedAction> _delayedActions;
    private Resolution _screenResolution;
    private bool _isFullScreen;

    protected override void CustomAwake()
    {
        base.CustomAwake();

        _delayedActions = new List<DelayedAction>();

        _screenResolution = Screen.currentResolution;
        _isFullScreen = Screen.fullScreen;

        if (ApplicationInfo.instance == null)
        {
            ApplicationInfo.Init();
        }
    }

    protected override void CustomUpdate()
    {
        base.CustomUpdate();

        // Refresh rate is not compared, so a change that only affects it raises no event.
        if (Screen.currentResolution.width != _screenResolution.width || Screen.currentResolution.height != _screenResolution.height || Screen.fullScreen != _isFullScreen)
        {
            _screenResolution = Screen.currentResolution;
            _isFullScreen = Screen.fullScreen;

            if (OnResolutionChanged != null)
            {
                OnResolutionChanged(_screenResolution, Screen.fullScreen);
            }
        }

        // The loop runs backwards so that RemoveAt(i) only shifts entries that have already been
        // visited. An action that registers another action appends it above i, so the new entry
        // waits until the next frame.
        for (int i = _delayedActions.Count - 1; i >= 0; --i)
        {
            // Time.deltaTime is scaled by Time.timeScale, so delays stop counting down while
            // PauseGame holds the scale at zero.
            _delayedActions[i].delay -= Time.deltaTime;
            if (_delayedActions[i].delay <= 0f)
            {
                Debug.Log("Invoking delayed action: " + _delayedActions[i].action.Method.Name);
                _delayedActions[i].action();
                _delayedActions.RemoveAt(i);
            }
        }
    }

    void OnApplicationPause(bool state)
    {
        Debug.Log("Application changed pause state to : " + state);
        // A true state raises ApplicationPaused and a false state raises ApplicationResumed.
        if (state && ApplicationPaused != null)
            ApplicationPaused();

        if (!state && ApplicationResumed != null)
            ApplicationResumed();
    }

    void OnApplicationQuit()
    {
        if (ApplicationQuit != null)
            ApplicationQuit();
    }

    public virtual string GetAppVersion()
    {
        return "0.0.0";
    }

    public void PauseGame()
    {
        // This guard stops a second call from overwriting the saved scale with 0, which would
        // leave ResumeGame unable to restore it.
        if (isPaused)
            return;

        isPaused = true;

        _prePauseTimeScale = Time.timeScale;
        Time.timeScale = 0f;
    }

    public void ResumeGame()
    {
        if (!isPaused)
            return;

        isPaused = false;
        Time.timeScale = _prePauseTimeScale;
    }

    public void RegisterDelayedAction(Action action, float delayInSeconds)
    {
        // The list is created in CustomAwake, so this must not be called before then. A delay of
        // zero or less fires on the next update.
        _delayedActions.Add(new DelayedAction(action, delayInSeconds));
    }

    public struct ConfigData
    {
        public string flurryApiKey, facebookAppID, bundleIdentifier;

        public static ConfigData LoadData(string filepath)
        {
            Debug.Log("Loading config data: " + filepath);
            var newConfig = new ConfigData();
            var text = Util.ReadTextFile(filepath);
            // Each line has its spaces removed and is split on '=', so "FlurryApiKey = abc" yields
            // the key "FlurryApiKey" and the value "abc". Keys match without regard to case,
            // unknown keys are ignored, and a repeated key keeps its last value.
            var lines = text.Split('\n');
            string[] splits;

            foreach (var line in lines)
            {
                if (string.IsNullOrEmpty(line) || line.Length == 0 || line.StartsWith("//"))
                    continue;

                splits = line.Replace(" ", "").Split('=');
                if (splits[0].Equals("FlurryApiKey", StringComparison.OrdinalIgnoreCase))
                {
                    newConfig.flurryApiKey = splits[1];
                }
                else if (splits[0].Equals("FacebookAppID", StringComparison.OrdinalIgnoreCase))
                {
                    newConfig.facebookAppID = splits[1];
                }
                else if (splits[0].Equals("bundleIdentifier", StringComparison.OrdinalIgnoreCase))
                {
                    newConfig.bundleIdentifier = splits[1];
                }
            }

            return newConfig;
        }
    }
}
