// Stand-in for NGUI: UIAtlas (the sprite sheet a UISprite draws from) and UIDrawCall (the draw call that renders
// widgets). No art is loaded and nothing is drawn: they only exist as types.
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
}

public class UIDrawCall : MonoBehaviour
{
    public int renderQueue { get; set; }
}
