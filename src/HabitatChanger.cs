/// <summary>
/// Finds the opened spiders on either side of the current one in SpiderDataController's list so the
/// player can jump between habitats. Init scans the list once, stores the neighbouring data and
/// info entries, and shows each arrow button only when its neighbour exists. The button handlers
/// pass the stored pair to ChangeScene.HabitatToHabitat, so Init must run first.
/// </summary>
public class HabitatChanger : UnityEngine.MonoBehaviour {
  [UnityEngine.SerializeField]
  private UnityEngine.GameObject m_ForwardButton;
  [UnityEngine.SerializeField]
  private UnityEngine.GameObject m_BackwardButton;

  private SpiderData m_NextSpiderData;
  private SpiderInfo m_NextSpiderInfo;
  private SpiderData m_PreviousSpiderData;
  private SpiderInfo m_PreviousSpiderInfo;

  public HabitatChanger() {}

  /// <summary>
  /// Clears all four neighbours first so a rerun cannot keep old ones. Info entries are read at the
  /// same index as data entries.
  /// </summary>
  public void Init() {
    m_NextSpiderData = null;
    m_NextSpiderInfo = null;
    m_PreviousSpiderData = null;
    m_PreviousSpiderInfo = null;
    SpiderData previousData = null;
    SpiderInfo previousInfo = null;
    bool foundCurrent = false;
    for (int i = 0; i < SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList.Count; ++i) {
      // Keeps the last opened entry before the current one whose store index is at least 1, so an
      // entry with store index 0 never becomes previous. Example: store indexes 0,1,2,3, all
      // opened, current 2: entry 1 is previous and entry 3 is next.
      if (m_PreviousSpiderData == null && SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[i].m_IsOpened && (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[i].m_StoreIndex >= 1 && SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[i].m_StoreIndex != SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_StoreIndex)) {
        previousData = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[i];
        previousInfo = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfoList[i];
      }
      // The first opened entry after the current one is next, with no store index test, and ends
      // the scan.
      if (foundCurrent && SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[i].m_IsOpened) {
        m_NextSpiderData = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[i];
        m_NextSpiderInfo = SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderInfoList[i];
        break;
      }
      if (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderDataList[i].m_StoreIndex == SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_StoreIndex) {
        if (previousData != null) {
          m_PreviousSpiderData = previousData;
          m_PreviousSpiderInfo = previousInfo;
        }
        foundCurrent = true;
      }
    }
    if (m_NextSpiderData == null)
      m_ForwardButton.SetActive(false);
    else
      m_ForwardButton.SetActive(true);
    if (m_PreviousSpiderData == null)
      m_BackwardButton.SetActive(false);
    else
      m_BackwardButton.SetActive(true);
  }

  public void ButtonEvent_Forwards() { SingletonMonoBehaviour<ChangeScene>.Instance.HabitatToHabitat(m_NextSpiderData, m_NextSpiderInfo); }

  public void ButtonEvent_Backwards() { SingletonMonoBehaviour<ChangeScene>.Instance.HabitatToHabitat(m_PreviousSpiderData, m_PreviousSpiderInfo); }
}
