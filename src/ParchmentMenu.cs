/// <summary>
/// Base screen that lists tiles in an NGUI grid inside a scroll view framed by animated parchment
/// rolls. ShowMenu activates the screen, runs the Populate and SetMenuBar hooks that subclasses
/// override, then opens the rolls and may start a tutorial popup once they are open. Tiles come
/// from CreateTile, and HideMenu destroys them through ClearGrid before the base screen hides.
/// </summary>
public class ParchmentMenu : UIScreen {
  [UnityEngine.SerializeField]
  protected UnityEngine.GameObject m_TileTemplate;
  [UnityEngine.SerializeField]
  protected UIScrollView m_ScrollView;
  [UnityEngine.SerializeField]
  protected UIGrid m_Grid;
  [UnityEngine.SerializeField]
  protected UITable m_Table;
  [UnityEngine.SerializeField]
  private UIWidget m_ParchmentBackground;
  [UnityEngine.SerializeField]
  private  UnityEngine.Transform[] m_PaddingTransforms;

  [UnityEngine.SerializeField]
  public ParchmentRolls m_ParchmentScrolls;

  private UIPanel m_ClippingPanel;

  public ParchmentMenu() {}

  /// <summary>
  /// Copies the children into a list before destroying them, so the destroy loop never walks the
  /// transform it is emptying. The grid is laid out again only if there were children.
  /// </summary>
  public void ClearGrid() {
    int i = 0;
    System.Collections.Generic.List<UnityEngine.GameObject> list = new System.Collections.Generic.List<UnityEngine.GameObject>();
    UnityEngine.Transform transform = this.m_Grid.transform;
    if (transform.childCount > 0) {
      for (i = 0; i < transform.childCount; ++i) {
        list.Add(transform.GetChild(i).gameObject);
      }
      for (i = 0; i < list.Count; ++i) {
        UnityEngine.Object.Destroy((UnityEngine.Object) list[i]);
      }
      this.PopulationComplete();
    }
  }

  protected virtual void Populate() {}

  protected virtual void SetMenuBar() {}

  protected void PopulationComplete() {
    // Chains layout: the grid repositions first, and its callback then repositions the table, so
    // the table works from the grid's finished layout.
    this.m_Grid.onReposition = new UIGrid.OnReposition(this._OnGridReposition);
    this.m_Grid.repositionNow = true;
    this.m_Grid.Reposition();
  }

  private void _OnGridReposition() {
    this.m_Table.onReposition = new UITable.OnReposition(this._OnTableReposition);
    this.m_Table.repositionNow = true;
    this.m_Table.Reposition();
  }

  private void _OnTableReposition() {}

  /// <summary>
  /// Setting transform.parent keeps the world transform, so local scale is reset to one afterwards.
  /// The added UIDragScrollView lets a drag on a tile move m_ScrollView.
  /// </summary>
  protected virtual UnityEngine.GameObject CreateTile(UnityEngine.GameObject lTile, string lName = null) {
    UnityEngine.GameObject gameObject = UnityEngine.Object.Instantiate<UnityEngine.GameObject>(lTile);
    UnityEngine.Transform transform = gameObject.transform;
    transform.parent = this.m_Grid.transform;
    transform.localScale = UnityEngine.Vector3.one;
    gameObject.layer = UnityEngine.LayerMask.NameToLayer("UI");
    UIDragScrollView dragScrollView = gameObject.AddComponent<UIDragScrollView>();
    dragScrollView.scrollView = this.m_ScrollView;
    if (lName != null) {
      gameObject.name = lName;
    }
    return gameObject;
  }

  public override void ShowMenu() {
    base.ShowMenu();
    this.gameObject.SetActive(true);
    // An unfinished tutorial where the player already reached the second spider jumps to that step
    // before the tiles are built.
    if (!SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete") && SingletonMonoBehaviour<User>.Instance.GetBool("GotToSecondSpider"))
      SingletonMonoBehaviour<TutorialUI>.Instance.GoToSecondSpiderTutorial();
    this.Populate();
    this.SetMenuBar();

    // Runs when the rolls finish opening, or at once if they are already open. It starts a
    // tutorial popup only at tutorial step 0 or at the second-spider start.
    this.m_ParchmentScrolls.OpenScrolls(new System.Action(() => {
      if (!SingletonMonoBehaviour<User>.Instance.GetBool("TutorialComplete") && (SingletonMonoBehaviour<TutorialUI>.Instance.GetTutorialNumber() == 0 || SingletonMonoBehaviour<TutorialUI>.Instance.GetTutorialNumber() == SingletonMonoBehaviour<TutorialUI>.Instance.m_secondSpiderStart))
      {
        if (SingletonMonoBehaviour<User>.Instance.GetBool("GotToSecondSpider"))
          SingletonMonoBehaviour<UI>.Instance.TutorialPopup.StartSubTutorial();
        else
          SingletonMonoBehaviour<UI>.Instance.TutorialPopup.ActivateTutorialPopup();
      }
    }));
  }

  public override void HideMenu() {
    this.ClearGrid();
    base.HideMenu();
  }
}
