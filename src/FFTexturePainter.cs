using UnityEngine;

/// <summary>
/// FF texture painter, responsible for cleaning the screen when the player is wiping off the goop.
/// 
/// This class is based on an example shader for painting on highlights.
/// </summary>
public class FFTexturePainter
{
	public enum TextureResOption
	{
		_128x128 = 128,
		_256x256 = 256,
		_512x512 = 512,
		_1024x1024 = 1024
	}
	private TextureResOption m_TextureRes;
	public RenderTexture Texture { get; private set; }
	public Texture2D BrushTexture { get; private set; }
	public float BrushSize { get; private set; }
	public float Aspect { get; set; }
	/// <summary>
	/// Gets the inverse brush aspect.
	/// we use the brush aspect to determine Texture scaling when we paint onto our render texture
	/// </summary>
	/// <value>The inverse brush aspect.</value>
	public float InverseBrushAspect
	{
		get
		{
			if(BrushTexture == null)
			{
				return 1f;
			}
			// This is height / width of the brush. A 256x128 brush gives 0.5. With no brush
			// texture it gives 1.
			return 1.0f / ( (float)BrushTexture.width / (float)BrushTexture.height );
		}
	}
	private float InverseAspect
	{
		get
		{
			// Requires Aspect to be non-zero. DirtyGlass sets it from the main camera's aspect.
			return 1.0f / Aspect;
		}
	}
	/// <summary>
	/// Init the specified lRenderTextureResolution and lInitialClearColour.
	/// Note that the RenderTexture resolution should be aspect ratio friendly if possible.
	/// </summary>
	/// <param name="lRenderTextureResolution">L render texture resolution.</param>
	/// <param name="lInitialClearColour">L initial clear colour.</param>
	public void Init( TextureResOption lRenderTextureResolution, Color lInitialClearColour )
	{
		m_TextureRes = lRenderTextureResolution;
		/*
		 * Note - if you increase texture size, you should also increase GRID_STEPS so when you're clearing goo
		 * you can properly remove the goo with less grid steps, otherwise the percentage of glass that is
		 * wiped-clean would need adjusting way down for the goo to be cleared properly.
		 */
		Texture = new RenderTexture( (int)m_TextureRes, (int)m_TextureRes, 0, RenderTextureFormat.ARGB32 );
		ClearTexture( lInitialClearColour );	// We normally want this to be black at the start
	}
	/// <summary>
	/// Setups the brush with a desired sprite and brush size.
	/// </summary>
	/// <param name="lTexture">L texture.</param>
	/// <param name="lSize">L size.</param>
	public void SetupBrush( Texture2D lTexture, float lSize )
	{
		BrushTexture = lTexture;
		BrushSize = lSize;
	}
	/// <summary>
	/// Sets the size of the brush.
	/// </summary>
	/// <param name="lSize">L size.</param>
	public void SetBrushSize( float lSize )
	{
		BrushSize = lSize;
	}
	/// <summary>
	/// Paints to Texture using TextureX, TextureY
	/// Texture0,0 is the Top Left
	/// Texture1,1 is the Top Right
	/// </summary>
	/// <param name="lNormalizedX">L normalized x.</param>
	/// <param name="lNormalizedY">L normalized y.</param>
	public void PaintToTexture( float lNormalizedX, float lNormalizedY )
	{
		// Afterwards the active target is set to null, not back to whatever was active before.
		RenderTexture.active = Texture;										// Assert that this RenderTexture is the active one
		GL.PushMatrix();													// Save current status of our brush matrix
		// Top-left origin, so viewport y (0 at the bottom) is flipped when drawing below.
		GL.LoadPixelMatrix( 0, (int)m_TextureRes, (int)m_TextureRes, 0 );	// Using pixel values, even though texture may be scaled (handled within shader)
		// Brush size is in texture pixels. Width is divided by the screen aspect so a stamp on the
		// square texture, stretched over a wide screen, keeps the brush's shape.
		Vector3 brushScale = new Vector3( BrushSize * InverseAspect, BrushSize * InverseBrushAspect );
		Vector3 offset = brushScale * 0.5f;
		// At 256 resolution, point (0.5, 0.25) centres the stamp at pixel (128, 192) measured from
		// the top.
		Graphics.DrawTexture( new Rect( lNormalizedX * (int)m_TextureRes - offset.x, (int)m_TextureRes - lNormalizedY * (int)m_TextureRes - offset.y, brushScale.x, brushScale.y ), BrushTexture );				// Draw the paint to the existing rendertexture
		GL.PopMatrix();														// Restore the matrix based on cached setting (massively simplifies handling of the current render matrix)
		RenderTexture.active = null;										// Reset the active render texture
	}
	/// <summary>
	/// Clears the texture for this FFTexturePainter class.
	/// </summary>
	/// <param name="col">Col.</param>
	public void ClearTexture( Color col )
	{
		// A 1x1 texture in the clear colour, stretched over the whole render texture, overwrites
		// every pixel.
		Texture2D tex = new Texture2D( 1, 1 );								// Create a new reference texture with a single pixel, with the colour we're over-riding
		tex.name = "FFTexturePainter_ClearTexture_pixel";
		tex.SetPixel( 0, 0, col );
		tex.Apply();										// Apply our 'new' texture
		RenderTexture.active = Texture;						// So we can clear the existing RenderTexture to be full of new-texture (eg just with our forced colour)
		GL.PushMatrix();
		GL.LoadPixelMatrix( 0, (int)m_TextureRes, (int)m_TextureRes, 0 );
		Graphics.DrawTexture( new Rect( 0, 0, (int)m_TextureRes, (int)m_TextureRes ), tex );
		GL.PopMatrix();
		RenderTexture.active = null;
	}
}
