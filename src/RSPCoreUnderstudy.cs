/// <summary>
/// Forwards its own Awake and Start stages to RSPCore's first-scene hooks, then has the scene's
/// ScaleformCam create its HUD movie.
/// </summary>
public class RSPCoreUnderstudy : BaseObject{
	
    #region Methods
    protected override void CustomAwake()
    {
        base.CustomAwake();
        RSPCore.instance.FirstSceneAwake();
    }
	
    protected override void CustomStart()
    {
        base.CustomStart();
        RSPCore.instance.FirstSceneStart();


        ScaleformCam scaleform = UnityEngine.Object.FindObjectOfType<ScaleformCam>();
        scaleform.InitLoadMovie();
    }
	
    #endregion
}
