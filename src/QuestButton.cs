/// <summary>
/// Quest-log button: activation shows it and writes the active-goal count on a sticker, and
/// pressing it opens the quests popup.
/// </summary>
public class QuestButton : UnityEngine.MonoBehaviour {
  [UnityEngine.SerializeField]
  private UnityEngine.GameObject m_NotifySticker;

  public QuestButton() {}

  public void ActivateButton() {
    gameObject.SetActive(true);
    SetupNotifySticker();
  }

  public void ButtonEvent_ShowQuestLog() { SingletonMonoBehaviour<UI>.Instance.QuestsPopup.StartPopup(); }

  /// <summary>
  /// The count text always updates; the sticker is switched on above zero but never off here.
  /// </summary>
  public void SetupNotifySticker() {
    m_NotifySticker.GetComponentInChildren<UILabel>().text = GoalSystem.instance.NumberOfActiveGoals().ToString();
    if (GoalSystem.instance.NumberOfActiveGoals() > 0)
      m_NotifySticker.SetActive(true);
  }
}
