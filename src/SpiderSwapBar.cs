/*
 * Runs a slide-out bar that lists the player's other opened spiders as buttons for switching
 * habitat. Init decides whether the bar is shown at all, works out how far it opens from the
 * number of spiders collected, and fills a grid with one SpiderSwapButton per eligible spider.
 * OpenBar, CloseBar and ToggleBar drive a TweenPosition between the closed and open positions.
 * m_TweenActive makes toggles wait until OnTweenComplete, and m_Callback reports when the move
 * ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpiderSwapBar : MonoBehaviour
{
// Attributes ==================================================================================
    #region Attributes

    private Vector3 m_ClosedPos = new Vector3(360f, 0f, 0f);
    /// <summary>
    /// Init replaces this x value before the bar can open.
    /// </summary>
    private Vector3 m_OpenPos = new Vector3(-250f, 0f, 0f);

    [SerializeField] private GameObject m_TileTemplate;
    [SerializeField] private UIScrollView m_ScrollView;
    [SerializeField] private UIGrid m_Grid;

    [SerializeField] private Transform m_BarTransform;          // Bar
    private TweenPosition m_BarTween;                           // Bar pos tweener

    [SerializeField] private GameObject m_LightCover;

    private bool m_IsOpen;                                      // Whether it's open
    /// <summary>
    /// Set when a tween starts and cleared only in OnTweenComplete; while it is set, ToggleBar does
    /// nothing.
    /// </summary>
    private bool m_TweenActive;

    /// <summary>
    /// Holds a single pending callback; each OpenBar or CloseBar call replaces it.
    /// </summary>
    private System.Action m_Callback;

    private int m_ImprovePrice;

    #endregion

// Init Methods ================================================================================
    #region Init

    public void Init() {
        if(SingletonMonoBehaviour<User>.Instance.GetInt("SpidersCollected") > 1 && SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete")) {
            // The open x is the closed x moved left by one cell width per other spider plus 60,
            // clamped at -250. With a cell width of 150 and 3 spiders: 360 - 300 - 60 = 0. With 6
            // spiders the result, -450, is clamped to -250.
            m_OpenPos.x = Mathf.Max(m_ClosedPos.x - (m_Grid.cellWidth * (SingletonMonoBehaviour<User>.Instance.GetInt("SpidersCollected") - 1)) - 60f, -250f);
            // The tween is fetched only in this branch; the other branch deactivates the object,
            // and OpenBar and CloseBar return early while it is inactive.
            m_BarTween = m_BarTransform.GetComponent<TweenPosition>();

            CreateSpiderButtons();
            gameObject.SetActive(true);
        }
        else {
            gameObject.SetActive(false);
        }
    }

    private void CreateSpiderButtons() {
        ClearGrid();

        // m_SpiderInfoList is read at the same index as m_SpiderDataList, so it must be at least
        // as long. Only opened spiders other than the current one, matched by store index, get a
        // button.
        for(int i = 0; i < SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList.Count; i++) {
            if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[i].m_IsOpened &&
                SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[i].m_StoreIndex != SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_StoreIndex)
            {
                CreateButton(m_TileTemplate, SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[i], SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfoList[i]);
            }
        }

        // Runs even if ClearGrid has already repositioned, so the new buttons get laid out.
        PopulationComplete();
    }
    
    #endregion

// Custom Methods ==============================================================================
    #region Custom Methods

    /// <summary>
    /// Creates a swap button for the given spider.
    /// </summary>
    protected GameObject CreateButton(GameObject lTile, SpiderData lSpiderData, SpiderInfo lSpiderInfo) {
        GameObject lButton = Instantiate(lTile) as GameObject;
        Transform lMyTransform = lButton.transform;
        // Local scale is reset after parenting so every tile sits at unit scale inside the grid.
        lMyTransform.parent = m_Grid.transform;
        lMyTransform.localScale = Vector3.one;
        // The UI layer must exist in the project's layer settings for this name lookup to give a
        // valid layer.
        lButton.layer = LayerMask.NameToLayer("UI");

        // Add drag script so the list can be scrolled by dragging across the buttons.
        UIDragScrollView lDrag = lButton.AddComponent<UIDragScrollView>();
        lDrag.scrollView = m_ScrollView;

        // Name
        lButton.name = lSpiderData.m_SpiderNickname;

        // The template must carry a SpiderSwapButton component.
        lButton.GetComponent<SpiderSwapButton>().Init(lSpiderData, lSpiderInfo);

        return lButton;
    }

    /// <summary>
    /// Clears the section grid, to prepare for new data.
    /// </summary>
    public void ClearGrid() {
        int i = 0;
        // Children are copied into a list first, then destroyed in a second loop.
        List<GameObject> lChildren = new List<GameObject>();

        Transform lMyTransform = m_Grid.transform;
        if(lMyTransform.childCount > 0) {
            for(i = 0; i < lMyTransform.childCount; i++) {
                lChildren.Add(lMyTransform.GetChild(i).gameObject);
            }

            for(i = 0; i < lChildren.Count; i++) {
                Destroy(lChildren[i]);
            }

            // Reached only when there were children to remove.
            PopulationComplete();
        }
    }

    protected void PopulationComplete() {
        // The callback resets the scroll view once the grid has finished laying out its children.
        m_Grid.onReposition = _OnGridReposition;
        m_Grid.repositionNow = true;
        m_Grid.Reposition();
    }

    private void _OnGridReposition() {
        m_ScrollView.ResetPosition();
    }

    /// <summary>
    /// Toggles the swap bar.
    /// </summary>
    public void ToggleBar() {
        // If tween is playing, do nothing.
        if(m_TweenActive) {
            return;
        }
        else {
            if(m_IsOpen) {
                CloseBar();
            }
            else {
                OpenBar();
            }
        }
    }

    /// <summary>
    /// Opens the bar.
    /// </summary>
    /// <param name="lCallback">Call back when bar finishes opening.</param>
    public void OpenBar(System.Action lCallback = null) {
        if(!gameObject.activeInHierarchy) {
            // When the bar is inactive, the callback is dropped and never called.
            return;
        }

        // Stored before the branch so that a bar that is already open still fires it at once
        // through OnTweenComplete.
        m_Callback = lCallback;

        if(!m_IsOpen) {
            _TriggerTween(m_ClosedPos, m_OpenPos);
            // The light cover is hidden while the bar is open and shown again as it closes.
            m_LightCover.SetActive(false);

            // Marked open as soon as the tween starts; OnTweenComplete works it out again from the
            // final position.
            m_IsOpen = true;
        }
        else {
            OnTweenComplete();
        }
    }

    /// <summary>
    /// Closes the bar.
    /// </summary>
    /// <param name="lCallback">Call back when bar finishes closing.</param>
    public void CloseBar(System.Action lCallback = null) {
        if(!gameObject.activeInHierarchy) {
            return;
        }

        m_Callback = lCallback;

        if(m_IsOpen) {
            _TriggerTween(m_OpenPos, m_ClosedPos);
            m_LightCover.SetActive(true);

            m_IsOpen = false;
        }
        else {
            OnTweenComplete();
        }
    }

    /// <summary>
    /// Does astute bar tweening.
    /// </summary>
    /// <param name="lFrom">From.</param>
    /// <param name="lTo">To.</param>
    private void _TriggerTween(Vector3 lFrom, Vector3 lTo) {
        m_BarTween.from = lFrom;
        m_BarTween.to = lTo;
        // ResetToBeginning before PlayForward restarts the tween from lFrom even if it was left at
        // its end.
        m_BarTween.ResetToBeginning();
        m_BarTween.PlayForward();

        m_TweenActive = true;
    }


    public void OnTweenComplete() {
        // The bar counts as open unless it sits exactly at the closed position.
        m_IsOpen = m_BarTransform.transform.localPosition != m_ClosedPos;

        m_TweenActive = false;
        // Trigger call back
        if(m_Callback != null) {
            m_Callback();
            m_Callback = null;
        }
    }
    #endregion
}
