/// <summary>
/// Sets its label to the localised coming-soon text when Init runs.
/// </summary>
public class RosterComingSoon : UnityEngine.MonoBehaviour {
  [UnityEngine.SerializeField]
  private UILabel m_Label;

  public RosterComingSoon() {}

  private void Init() { m_Label.text = SingletonMonoBehaviour<LocalisationManager>.Instance.GetLocalisation(LocalisationEnum.ComingSoon); }
}
