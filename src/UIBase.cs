/// <summary>
/// Base for the UI holder: a singleton with the helpers its screens share.
/// </summary>
public class UIBase<T> : SingletonMonoBehaviour<T> where T : UIBase<T>
{
    /// <summary>Shows the named sprite of the sprite's atlas.</summary>
    public void SetSprite(UISprite sprite, string spriteName)
    {
        sprite.spriteName = spriteName;
    }
}
