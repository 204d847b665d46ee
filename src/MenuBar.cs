/*
 * Shows a sliding bar of menu buttons that opens to the right. It opens just far enough to fit its
 * buttons. The closed position is captured from the bar's current local position, and the open
 * position is worked out from the button count and the grid cell width. Adding, removing or
 * clearing buttons asks the grid to lay itself out again, and OnReposition then resizes or closes
 * the bar. OnTweenComplete sets the open flag by comparing the bar's position with the closed
 * position, then runs the pending callback once.
 */
using UnityEngine;
using System;

public class MenuBar : MonoBehaviour
{
    [SerializeField] private UIGrid m_ButtonGrid                = null;
    [SerializeField] private Transform m_BarTransform           = null;
    private TweenPosition m_BarTween                            = null;
    [SerializeField] private GameObject m_ButtonTemplate        = null;
    [SerializeField] private GameObject m_InactiveCover         = null;
    [SerializeField] private ExperienceMeter m_ExpMeter         = null;

    private bool m_IsOpen               = false;
    private bool m_TweenActive          = false;
    private System.Action m_Callback    = null;
    private Vector3 m_ClosedPos         = Vector3.zero;

    public ExperienceMeter ExpMeter { get { return m_ExpMeter; } }

    #region Start / Update
    private void Start()
    {
        // The tween is looked up at runtime from the bar transform, not assigned in the inspector.
        m_BarTween = m_BarTransform.GetComponent<TweenPosition>();
        m_IsOpen = false;
        m_ExpMeter.LevelUpdate();
    }
    #endregion
    #region Bar
    public void CalculateClosedPos()
    {
        // Captures the current position as the closed position and sets from and to to the same
        // point, so the tween stays at rest until the bar is opened.
        m_ClosedPos = m_BarTransform.localPosition;
        m_BarTween.from = m_ClosedPos;
        m_BarTween.to = m_ClosedPos;
    }

    private void OnReposition()
    {
        if (m_IsOpen)
        {
            // if we have no more children, close the bar.
            if (m_ButtonGrid.transform.childCount == 0)
            {
                CloseBar(null);
            }
            else
            {
                _TriggerTween(m_BarTransform.localPosition, _GetOpenPosition());
            }
        }
    }
    #endregion

    #region Buttons
    public void AddButton(string lName, string lIcon, Color lColor, System.Action lCallback, float lIconScale = 0.75f)
    {
        // if a button already exists with this name, quit.
        var tButton = m_ButtonGrid.transform.FindChild(lName);
        if (tButton != null)
        {
            UI.DebugLog("Button already exists with the name '" + lName + "'.");
            return;
        }

        MenuBarButton tButtonX = ((GameObject)Instantiate(m_ButtonTemplate)).GetComponent<MenuBarButton>();
        tButtonX.Init(lName, lColor, lIcon, lIconScale, lCallback);
        tButtonX.transform.parent = m_ButtonGrid.transform;
        tButtonX.transform.localScale = Vector3.one;
        tButtonX.tag = "TutButton";

        // Sorting is turned off once the tutorial is complete or while GameUI is inactive. It is
        // alphabetic during the tutorial while GameUI is active. If neither case applies, the grid
        // keeps its current sorting.
        if (SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete") || (SingletonMonoBehaviour<GameUI>.Instance != null && !SingletonMonoBehaviour<GameUI>.Instance.gameObject.activeSelf))
        {
            m_ButtonGrid.sorting = UIGrid.Sorting.None;
        }
        else if (SingletonMonoBehaviour<GameUI>.Instance != null && SingletonMonoBehaviour<GameUI>.Instance.gameObject.activeSelf)
        {
            m_ButtonGrid.sorting = UIGrid.Sorting.Alphabetic;
        }

        // The grid calls OnReposition after laying itself out again, which resizes the bar to the
        // new button count.
        m_ButtonGrid.onReposition = new UIGrid.OnReposition(OnReposition);
        m_ButtonGrid.repositionNow = true;
    }

    public void RemoveButton(string lName)
    {
        var tButton = m_ButtonGrid.transform.FindChild(lName);
        if (tButton != null)
        {
            Destroy(tButton.gameObject);
        }

        m_ButtonGrid.onReposition = new UIGrid.OnReposition(OnReposition);
        m_ButtonGrid.repositionNow = true;
    }

    public void ClearAll()
    {
        Generic.DestroyChildren(m_ButtonGrid.transform);
        m_ButtonGrid.onReposition = new UIGrid.OnReposition(OnReposition);
        m_ButtonGrid.repositionNow = true;
    }
    #endregion

	public void ToggleWithXPButton()
	{

    }

    public void ToggleBar()
    {
        // A toggle is ignored while a tween is still running.
        if (!m_TweenActive)
        {
            if (m_IsOpen)
            {
                CloseBar(null);
            }
            else
            {
                OpenBar(null);
            }
        }
    }

    public void OpenBar(System.Action lCallback = null)
    {
        // The callback is stored before the branch, so it runs either when the tween completes or
        // straight away through OnTweenComplete.
        m_Callback = lCallback;
        if (!m_IsOpen && m_ButtonGrid.transform.childCount > 0)
        {
            // Opening recaptures the closed position from where the bar is now, before tweening
            // outward.
            m_ClosedPos = m_BarTransform.localPosition;
            m_BarTween.from = m_ClosedPos;
            m_BarTween.to = m_ClosedPos;
            _TriggerTween(m_ClosedPos, _GetOpenPosition());
            m_InactiveCover.SetActive(false);
        }
        else
        {
            // When the bar is already open or has no buttons, it does not move and completion runs
            // at once.
            OnTweenComplete();
        }

    }

    public void CloseBar(System.Action lCallback = null)
    {
        m_Callback = lCallback;
        if (m_IsOpen)
        {
            _TriggerTween(m_BarTransform.localPosition, m_ClosedPos);
        }
        else
        {
            OnTweenComplete();
        }
        // The inactive cover is shown on both paths, even when the bar was already closed.
        m_InactiveCover.SetActive(true);
    }

    private Vector3 _GetOpenPosition()
    {
        var tOpenPos = m_ClosedPos;
        if (m_ButtonGrid.transform.childCount > 0)
        {
            // Moves right by one cell per button plus 0.3 of a cell. For example, 2 buttons with a
            // cell width of 100 give an offset of 230.
            tOpenPos += Vector3.right * ((m_ButtonGrid.transform.childCount * m_ButtonGrid.cellWidth) + (m_ButtonGrid.cellWidth * .3f));
        }
        return tOpenPos;
	}

    private void _TriggerTween(Vector3 lFrom, Vector3 lTo)
    {
        m_BarTween.from = lFrom;
        m_BarTween.to = lTo;
        m_BarTween.ResetToBeginning();
        m_BarTween.PlayForward();
        // Stays true until OnTweenComplete clears it, which blocks ToggleBar in the meantime.
        m_TweenActive = true;
    }

    public void OnTweenComplete()
    {
        // The open state comes from the bar's position, not from which method was called. The bar
        // counts as open whenever it rests anywhere other than the closed position.
        m_IsOpen = (m_BarTransform.transform.localPosition != m_ClosedPos);
        m_TweenActive = false;
        // The callback is cleared before it is called, so a callback that opens or closes the bar
        // again can store a new callback without it being wiped.
        if (m_Callback != null) { var tCallback = m_Callback; m_Callback = null; tCallback(); }
    }
}
