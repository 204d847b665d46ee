/*
 * Drives the two parchment rolls that frame a menu: a top and a bottom TweenPosition slide them
 * open or closed, while four sprite animations, a left and a right per roll, make them appear to
 * turn. OpenScrolls and CloseScrolls step through the State values and leave their callback for
 * _TweenComplete, which the top tween fires when it finishes. While a scroll view is assigned,
 * Update also steps the roll sprites as the list moves.
 */
using UnityEngine;

public class ParchmentRolls : MonoBehaviour {
  private const float DELAY_TIME = 0.01f;

  [SerializeField]
  private TweenPosition m_TopScroll;
  private RSPSpriteAnimation m_TopLeftScroll;
  private RSPSpriteAnimation m_TopRightScroll;

  [SerializeField]
  private TweenPosition m_BottomScroll;
  private RSPSpriteAnimation m_BottomLeftScroll;
  private RSPSpriteAnimation m_BottomRightScroll;

  /// <summary>
  /// Holds the caller's callback only while a slide is running; _TweenComplete clears it.
  /// </summary>
  private System.Action m_CurrentFinishCallback;
  private Transform m_ScrollView;
  private float m_PreviousScrollYPos;
  private float m_ScrollDistance;
  private bool m_Initialised;
  private State m_State = State.Closed;

  public ParchmentRolls() {}

  /// <summary>
  /// Setting it records the current y, so the next Update measures movement from this point rather
  /// than from an old position.
  /// </summary>
  public Transform ScrollView {
    set {
      m_ScrollView = value;
      m_PreviousScrollYPos = m_ScrollView.localPosition.y;
    }
    get {
      return m_ScrollView;
    }
  }

  public State CurrentState {
    get { return m_State; }
  }

  /// <summary>
  /// Resolves the Left and Right children of each roll and registers the completion handler. Only
  /// the top tween reports completion, and the assignment replaces any onFinished delegates already
  /// on it.
  /// </summary>
  private void _Init() {
    m_TopLeftScroll = m_TopScroll.transform.FindChild("Left").GetComponent<RSPSpriteAnimation>();
    m_TopRightScroll = m_TopScroll.transform.FindChild("Right").GetComponent<RSPSpriteAnimation>();
    m_BottomLeftScroll = m_BottomScroll.transform.FindChild("Left").GetComponent<RSPSpriteAnimation>();
    m_BottomRightScroll = m_BottomScroll.transform.FindChild("Right").GetComponent<RSPSpriteAnimation>();

    m_State = State.Closed;

    m_TopScroll.onFinished = new System.Collections.Generic.List<EventDelegate>() {
      new EventDelegate(() => _TweenComplete())
    };

    m_Initialised = true;
  }

  private void Update() {
    // Steps the roll animations as the user scrolls, to give the impression of
    // rolls of torn texture moving up and down.
    if (m_ScrollView == null) {
      return;
    }

    // Movement adds up across frames and triggers one frame step per 10 units, after which any
    // excess is dropped. Example: 4 units a frame upward gives 4, 8, 12, so the third frame steps
    // once and resets to 0; a single 35-unit jump also steps only once.
    m_ScrollDistance += m_ScrollView.localPosition.y - m_PreviousScrollYPos;
    m_PreviousScrollYPos = m_ScrollView.localPosition.y;

    if (m_ScrollDistance > 10f) {
      // Upward movement advances the top roll and rewinds the bottom roll, wrapping at either end,
      // so the rolls turn in opposite directions. The right sprites follow the left sprite's index
      // test in lockstep.
      if (m_TopLeftScroll.frameIndex < (m_TopLeftScroll.frames - 1)) {
        m_TopLeftScroll.frameIndex++;
        m_TopLeftScroll.UpdateSprite();
        m_TopRightScroll.frameIndex++;
        m_TopRightScroll.UpdateSprite();
      } else {
        m_TopLeftScroll.frameIndex = 0;
        m_TopLeftScroll.UpdateSprite();
        m_TopRightScroll.frameIndex = 0;
        m_TopRightScroll.UpdateSprite();
      }

      if (m_BottomLeftScroll.frameIndex > 0) {
        m_BottomLeftScroll.frameIndex--;
        m_BottomLeftScroll.UpdateSprite();
        m_BottomRightScroll.frameIndex--;
        m_BottomRightScroll.UpdateSprite();
      } else {
        m_BottomLeftScroll.frameIndex = (m_BottomLeftScroll.frames - 1);
        m_BottomLeftScroll.UpdateSprite();
        m_BottomRightScroll.frameIndex = (m_BottomRightScroll.frames - 1);
        m_BottomRightScroll.UpdateSprite();
      }

      m_ScrollDistance = 0f;
    } else if (m_ScrollDistance < -10f) {
      // Downward movement does the reverse of the branch above.
      if (m_TopLeftScroll.frameIndex > 0) {
        m_TopLeftScroll.frameIndex--;
        m_TopLeftScroll.UpdateSprite();
        m_TopRightScroll.frameIndex--;
        m_TopRightScroll.UpdateSprite();
      } else {
        m_TopLeftScroll.frameIndex = (m_TopLeftScroll.frames - 1);
        m_TopLeftScroll.UpdateSprite();
        m_TopRightScroll.frameIndex = (m_TopRightScroll.frames - 1);
        m_TopRightScroll.UpdateSprite();
      }

      if (m_BottomLeftScroll.frameIndex < (m_BottomLeftScroll.frames - 1)) {
        m_BottomLeftScroll.frameIndex++;
        m_BottomLeftScroll.UpdateSprite();
        m_BottomRightScroll.frameIndex++;
        m_BottomRightScroll.UpdateSprite();
      } else {
        m_BottomLeftScroll.frameIndex = 0;
        m_BottomLeftScroll.UpdateSprite();
        m_BottomRightScroll.frameIndex = 0;
        m_BottomRightScroll.UpdateSprite();
      }

      m_ScrollDistance = 0f;
    }
  }

  /// <summary>
  /// Resolves the same four sprites as _Init without touching state or the completion handler, so
  /// PauseAnimations works before the rolls were ever opened.
  /// </summary>
  public void SetupTweenPointers() {
    m_TopLeftScroll = m_TopScroll.transform.FindChild("Left").GetComponent<RSPSpriteAnimation>();
    m_TopRightScroll = m_TopScroll.transform.FindChild("Right").GetComponent<RSPSpriteAnimation>();
    m_BottomLeftScroll = m_BottomScroll.transform.FindChild("Left").GetComponent<RSPSpriteAnimation>();
    m_BottomRightScroll = m_BottomScroll.transform.FindChild("Right").GetComponent<RSPSpriteAnimation>();
  }

  /// <summary>
  /// Needs the sprite fields resolved by _Init or SetupTweenPointers first.
  /// </summary>
  public void PauseAnimations() {
    m_TopLeftScroll.Pause();
    m_TopRightScroll.Pause();
    m_BottomLeftScroll.Pause();
    m_BottomRightScroll.Pause();
  }

  /// <summary>
  /// While a slide is running (Opening or Closing), neither branch applies, so the call is ignored
  /// and its callback is neither stored nor called.
  /// </summary>
  public void OpenScrolls(System.Action lCallback) {
    if (!m_Initialised) {
      _Init();
    }

    if (m_State == State.Open) {
      if (lCallback != null) {
        lCallback();
      }
    } else if (m_State == State.Closed) {
      m_CurrentFinishCallback = lCallback;
      m_State = State.Opening;
      PlayTweensForward();
    }
  }

  /// <summary>
  /// Same pattern as OpenScrolls: closed calls back at once, open starts the reverse slide, and a
  /// running slide ignores the call.
  /// </summary>
  public void CloseScrolls(System.Action lCallback) {
    if (!m_Initialised) {
      _Init();
    }

    if (m_State == State.Closed) {
      if (lCallback != null) {
        lCallback();
      }
    } else if (m_State == State.Open) {
      m_CurrentFinishCallback = lCallback;
      m_State = State.Closing;
      PlayTweensReverse();
    }
  }

  private void PlayTweensForward() {
    m_TopScroll.PlayForward();
    m_BottomScroll.PlayForward();

    // Resetting after choosing a direction restarts the slide from its start even if an earlier
    // one stopped part way. The small tilt is set on opening and cleared on closing.
    m_TopScroll.ResetToBeginning();
    m_BottomScroll.ResetToBeginning();

    m_TopScroll.transform.localRotation = Quaternion.Euler(0f, 0f, 1.3f);
    m_BottomScroll.transform.localRotation = Quaternion.Euler(0f, 0f, -3f);

    AnimateOpen();
  }

  private void PlayTweensReverse() {
    m_TopScroll.PlayReverse();
    m_BottomScroll.PlayReverse();

    m_TopScroll.ResetToBeginning();
    m_BottomScroll.ResetToBeginning();

    m_TopScroll.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
    m_BottomScroll.transform.localRotation = Quaternion.Euler(0f, 0f, -0f);

    AnimateClosed();
  }

  /// <summary>
  /// Opening plays the sprites in reverse and AnimateClosed plays them forward. The guard tests
  /// only the top-left sprite, which is resolved together with the other three.
  /// </summary>
  private void AnimateOpen() {
    if(m_TopLeftScroll == null){
      return;
    }
    m_TopLeftScroll.Reverse = true;
    m_TopLeftScroll.Play();

    m_TopRightScroll.Reverse = true;
    m_TopRightScroll.Play();

    m_BottomLeftScroll.Reverse = true;
    m_BottomLeftScroll.Play();

    m_BottomRightScroll.Reverse = true;
    m_BottomRightScroll.Play();
  }

  private void AnimateClosed() {
    if(m_TopLeftScroll == null){
      return;
    }
    m_TopLeftScroll.Reverse = false;
    m_TopLeftScroll.Play();

    m_TopRightScroll.Reverse = false;
    m_TopRightScroll.Play();

    m_BottomLeftScroll.Reverse = false;
    m_BottomLeftScroll.Play();

    m_BottomRightScroll.Reverse = false;
    m_BottomRightScroll.Play();
  }

  /// <summary>
  /// The state changes before the callback runs, so a callback that reopens or closes sees the
  /// settled state. The callback is cleared before it runs so it runs once.
  /// </summary>
  private void _TweenComplete() {
    if (m_State == State.Opening) {
      m_State = State.Open;

      System.Action lCallback = m_CurrentFinishCallback;
      m_CurrentFinishCallback = null;
      if (lCallback != null) {
        lCallback();
      }
    } else if (m_State == State.Closing) {
      m_State = State.Closed;

      System.Action lCallback = m_CurrentFinishCallback;
      m_CurrentFinishCallback = null;
      if (lCallback != null) {
        lCallback();
      }
    }

    // Pausing after every finish stops the rolls turning once the slide ends. In any other state,
    // a finish only pauses.
    if (m_TopLeftScroll != null) {
      m_TopLeftScroll.Pause();
      m_TopRightScroll.Pause();
      m_BottomLeftScroll.Pause();
      m_BottomRightScroll.Pause();
    }
  }

  public enum State {
    Open,
    Closed,
    Opening,
    Closing
  }
}
