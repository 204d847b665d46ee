using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

/// <summary>
/// Dirty glass.
/// Manages the state of the spider's screen, handling player interactions to use the cleaning tool and erase the goop.
/// 
/// NOTE: While this class does provide a public interface, some part of the cleaning functionality is still tightly-coupled to the game due
/// to requirements to influence the game state and user experience.
/// </summary>
public class DirtyGlass : SingletonMonoBehaviour<DirtyGlass>
{
	/// <summary>
	/// Progress counts as full once this share of grid cells is wiped. 35% of 256 cells is about 90
	/// cells, so cleaning 45 cells shows a half-full bar.
	/// </summary>
	public const float PERCENT_TO_COMPLETE = 35f;					/// Percentage of glass in our grid that must be cleaned (basically check 35% of 1280x720) to trigger the cleaning animation
	/// <summary>
	/// Gives 16 x 16 = 256 cells, and each one is counted once however long the finger stays on it.
	/// </summary>
	private const float GRID_STEPS = 16f;							/// Checking every pixel was too intensive on mobile, so we iterate over a 16x16 grid when tracking cleaning
	/// <summary>
	/// Used twice: as the number of bar points (out of 100) between rewards, and as the XP paid in
	/// the common reward case. 100 / 20 gives at most five rewards per cleaning session.
	/// </summary>
	private const int COST_TO_CLEAR = 20;							/// How many pickup points (experience) it costs to clean some of the glass.
	/// <summary>
	/// Losses add goo in steps of 25, clamped to MAX_GOO: 25, 50, 75, then 80.
	/// </summary>
	private const float GOO_INCREMENT = 25f;						/// How much goo is added to the screen after a failure
	private const int PATCHES_PER_SPLATTER = 3;
	private const float SPLATTER_MIN_LIFE = 2.5f;					/// Each splatter is has a randomised life, this is the minimum
	private const float SPLATTER_MAX_LIFE = 5f;						/// Each splatter is has a randomised life, this is the maximum
	private const float MIN_PATCH_SIZE = 0.3f;						/// Minimum gooey-blob size, which is multiplies by the screen size ad a percentage.
	private const float MAX_GOO = 80f;								/// Max amount of goo on a glass screen, any higher and we start to toggle camera visibility

	[SerializeField] private MeshRenderer		m_TargetRenderer;	/// The mesh to render the goo screen with.
	[SerializeField] private FFTexturePainter.TextureResOption		m_Resolution;
	[SerializeField] private Texture2D			m_BrushTexture;		/// The image texture to use as a painting tool texture.
	[SerializeField] private float				m_BrushSize;		/// Size of our brush.
	[SerializeField] private float				m_InterpolationFactor;	/// The amount of loops to run forward when rendering.
	private Vector3								m_LastPosition;
	public Texture2D[]							m_GooTextures;		/// All textures to be used for goo splatters
	public Color								m_GooSplatColour = Color.white;	/// Colour to apply to the goo splatter
	/// <summary>
	/// Is the player currently cleaning.
	/// </summary>
	public bool m_IsCleaning
	{
		get;
		private set;
	}
	public bool isCleaning { get { return m_IsCleaning; } }
	public static DirtyGlass instance { get { return Instance; } }
	/// <summary>
	/// Null until the first StartScreenCleaning call. After that it is reused and reset to all
	/// false on each start.
	/// </summary>
	private bool[] m_cleanBools;									/// Array of cells to determine how many cells have been cleaned so far, we don't need to check a pixel that we've already cleaned as it uses less performance.
	private int m_cleanCount;										/// The amount in our cleaning array that have been cleaned so far, we use this to determine percentage settings such as PERCENT_TO_COMPLETE.
	/// <summary>
	/// Held in bar points (0 to 100, as valueToShow), not the raw share of cells cleaned.
	/// </summary>
	private float m_LastRewardPercent;								/// How much have we cleaned, we use this for reward logic such as giving a reward in XP so the player can buy statistics or upgrades.
	public FFTexturePainter m_Painter { get; private set; }			/// Class extracted from the old setup so we can use this code generically in other parts of the application.
	/// <summary>
	/// Takes the goo increments when there is no spider data. Reset to zero by WipeCleanComplete.
	/// </summary>
	private float m_BackupGooValue;									/// If We don't have a spider-data file created yet, then we track the values here, and patch this in when we need to (this can happen if you're using an older version of the app).
	private float m_BaseSplatSize;									/// Screen size for our splatters when we create them.
	/// <summary>
	/// Old school wipe-to-clean splatter effect. It works for the original game, left in for continuity.
	/// </summary>
	private class Splatter
	{
		const float INIT_ALPHA = 0.7f;
		public GUIRect rect;				/// GUIRect that holds the texture etc for the splatter FX.
		public float life;					/// How long the splatter should remain visible.
		private float _initLife;			/// The initial life, we store this so we can remap alpha better.
		/// <summary>
		/// Constructor for the splatters.
		/// </summary>
		/// <param name="screenRect">Screen rect.</param>
		/// <param name="initLife">Init life.</param>
		public Splatter(GUIRect screenRect, float initLife)
		{
			rect = screenRect;
			life = initLife;
			_initLife = initLife;
		}
		/// <summary>
		/// Age the specified time.
		/// </summary>
		/// <param name="time">Time.</param>
		public void Age(float time)
		{
			life -= time;
			// Mathf.Lerp clamps its t, so once life goes negative the alpha stays at 0. Halfway
			// through its life a splatter shows 0.35.
			rect.color.a = Mathf.Lerp( 0f, INIT_ALPHA, life / _initLife );
		}
	}
	private List<Splatter> m_Splatters;
	private bool m_EndWipeInProgress;
	public override void Awake()
	{
		base.Awake();

		m_Painter = new FFTexturePainter();						// Set up the texture painter.
		m_Painter.Init( m_Resolution, Color.black );
		m_Painter.Aspect = Camera.main.aspect;
		m_Painter.SetupBrush( m_BrushTexture, m_BrushSize );
		m_TargetRenderer.material.SetTexture( "_MaskTex", m_Painter.Texture );		// Apply the texture to the screenwipe shader.

		// Patches come out 1x to 2x this size. On a 1280-wide screen that is 384 to 768 pixels.
		m_BaseSplatSize = Screen.width * MIN_PATCH_SIZE;
	}
	private void Start()
	{
		if( ScreenCleaner.instance != null )
		{
			ScreenCleaner.instance.Deactivate();
		}
	}
	/// <summary>
	/// Update will handle the screen cleaning activity, and ownership of color / transparency of the goo.
	/// Cleaning at present is a bit tightly-coupled to this system due to the time of this being developed, this can be improved in future updates.
	/// for example, the internal update function could be split out into a dedicated script.
	/// </summary>
	private void Update()
	{
		//force alpha according to spider condition
		if(SpiderDataController.Instance.m_SpiderData != null && !m_EndWipeInProgress )
		{
			Color c = m_TargetRenderer.material.color;
			// Moves alpha half of the remaining gap each frame. From 0 toward 0.5 it reads 0.25,
			// 0.375, 0.4375. This is skipped during the end wipe so condition does not drive alpha
			// then.
			c.a = Mathf.Lerp(c.a, (float)SpiderDataController.Instance.m_SpiderData.m_ScreenCondition / 100f, 0.5f );	// Screen condition is a percentage, so we just lerp / fade this visually.
			m_TargetRenderer.material.color = c;
		}

		// manage paint system
		if(GameUI.Instance.ScreenConditionPopup.gameObject.activeSelf && Input.GetMouseButton(0))
		{
			if(!User.Instance.GetBool("TutorialComplete"))
			{
				UI.Instance.TutorialPopup.DeactivateCleanerHand();
			}
			// Set again every frame because ScreenCleaner changes the painter's brush size for the
			// wipe animation.
			m_Painter.SetupBrush( m_BrushTexture, m_BrushSize );												/// Intercept click, in some sort of native to desired viewport, painting the texture with our brush.
			Vector3 mousePos = Camera.main.ScreenToViewportPoint(Input.mousePosition);
			// Squared viewport distance times 1000, at least 5, sets the number of interpolation
			// steps. A 0.1 move gives 0.01 * 1000 = 10 steps.
			float dist = Mathf.Max ((mousePos - m_LastPosition).sqrMagnitude * 1000.0f, 5.0f);
			// Vector3.zero means "no previous point". StartScreenCleaning sets this so the next
			// touch paints a single stamp.
			if (m_LastPosition != Vector3.zero)																	// Handle our interpolation so the strokes cover a path
			{
				InterpolatedCleaning (mousePos, dist);
				m_LastPosition = mousePos;
			}
			else
			{
				m_Painter.PaintToTexture(mousePos.x,mousePos.y);
				m_LastPosition = mousePos;
			}
		}
		else if(!Input.GetMouseButton(0))
		{
			m_LastPosition = Vector3.zero;
		}
		if(m_Splatters != null && m_Splatters.Count > 0)														/// Splat FX, old way of doing it.
		{
			// Walks backwards so that RemoveAt does not skip the element that shifts into the
			// removed slot.
			for( int i = m_Splatters.Count - 1; i >= 0; i-- )
			{
				m_Splatters[i].Age(Time.deltaTime);
				if(m_Splatters[i].life <= 0f)
				{
					m_Splatters.RemoveAt(i);
				}
			}
		}
	}
	private void OnGUI()																						/// Render our splatters
	{
		if(m_Splatters != null)
		{
			// In OnGUI, later draws land on top. Drawing in reverse therefore puts the oldest
			// splatter on top.
			for( int i = m_Splatters.Count - 1; i >= 0; i-- )
			{
				m_Splatters[i].rect.Draw();
			}
		}
	}
	/// <summary>
	/// Gets the size of the brush, used to pass data to ScreenCleaner (the screen wipe animation).
	/// The ScreenCleaner animates outside the paintable area of the screen, this allows the animation to have maximum impact when it enters the screen, 
	/// we have to then scale the brush for the animation.
	/// </summary>
	/// <returns>The brush size.</returns>
	public float GetBrushSize()
	{
		return m_BrushSize;
	}
	/// <summary>
	/// Clears the screen, which is called when a cleaning / wipe animation has ended, which basically means that all widow dirt is removed
	/// so we can replace it with new goo again if we have to.
	/// </summary>
	public void ClearQuadTexture()
	{
		m_Painter.ClearTexture(Color.black);		// Simply clears our texture to black which removes all stored painting information.
	}
	/// <summary>
	/// Handle the screen issues when a spider loses, this will simply add a few piles of goo to the screen so
	/// the player knows they aren't doing so well.
	/// </summary>
	/// <param name="lIncreaseDirt">If set to <c>true</c> l increase dirt.</param>
	public void SplatterWithGoo( bool lIncreaseDirt )
	{
		if( lIncreaseDirt == true )
		{
			if( SpiderDataController.Instance.m_SpiderData != null )
			{
				SpiderDataController.Instance.m_SpiderData.m_ScreenCondition = Mathf.Clamp( SpiderDataController.Instance.m_SpiderData.m_ScreenCondition + GOO_INCREMENT, 0f, MAX_GOO );
			}
			else
			{
				m_BackupGooValue = Mathf.Clamp( m_BackupGooValue + GOO_INCREMENT, 0f, MAX_GOO );
			}
		}
		// During cleaning the mask is kept, so areas already wiped stay wiped when new goo
		// arrives.
		if(m_IsCleaning == false)
		{
			m_Painter.ClearTexture(Color.black);				// Ensure any more goo we add uses a cleared texture
		}

		if(m_Splatters == null)
		{
			m_Splatters = new List<Splatter>();
		}

		for(int i = 0; i < PATCHES_PER_SPLATTER; i++)			// Loop on the amount of patches we want to draw, because it looks nicer than having a single drop of goo of a massive size on the screen.
		{
			float splatSize = m_BaseSplatSize * UnityEngine.Random.Range( 1.0f, 2.0f );	// Randomise the size of the blob we have
			// Requires at least one entry in m_GooTextures.
			GUIRect sr = new GUIRect( 0, 0, splatSize, splatSize, m_GooTextures[Mathf.FloorToInt(UnityEngine.Random.value*m_GooTextures.Length)] );	// Create a rectangle with a texture from our list of splatter textures, create the new rectangle so we can render it
			sr.color = m_GooSplatColour;			// Set the right colour (this was a request to change goo to green, but this property still exists)
			Vector2 origin = new Vector2( (float)Screen.width, (float)Screen.height ) * 0.5f; // Start our drops from the centre of the screen, just an design / aesthetic choice
			// Each patch centre is offset by up to 30% of the screen width and height from the
			// middle.
			origin += ( Vector2.right * UnityEngine.Random.Range( -1f, 1f ) * ( Screen.width * MIN_PATCH_SIZE ) );		// randomise the origin offsets
			origin += ( Vector2.up * UnityEngine.Random.Range( -1f, 1f ) * ( Screen.height * MIN_PATCH_SIZE ) );
			sr.CenterOn( origin );											// Set the final origin, so it's a nice centred splorch of goo (rendering uses GUI, so we don't need to consider the depth when we're baking to the texture (we're doing this through a different system at the moment, this is not utilised)
			m_Splatters.Add( new Splatter( sr, UnityEngine.Random.Range( SPLATTER_MIN_LIFE, SPLATTER_MAX_LIFE ) ) );	// Add new splats to our list.
		}
	}
	/// <summary>
	/// Starts the cleaning.
	/// Typically called by GameScreen when we're displaying the cleaning widget UI.
	/// </summary>
	public void StartScreenCleaning()
	{
		Debug.Log("Starting cleaning.");
		m_LastPosition = Vector3.zero;											// Reset existing goo we care to track
		ScreenCleaner.instance.ResetAllEffected();								// Ensure the black wipe-circle animation is cleared at start (this is the wipanimation that's usggled after we've wiped the last drop of goo clean.
        ScreenCleaner.instance.Activate();
		m_LastRewardPercent = 0f;
		m_IsCleaning = true;
		// The invoke names the method as a string, so renaming _CheckImage breaks both this call
		// and the CancelInvoke in StopScreenCleaning. It runs about 30 times per second.
		InvokeRepeating( "_CheckImage", 0, 0.033333333333f );
		if( m_cleanBools == null )
		{
			m_cleanBools = new bool[(int)( GRID_STEPS * GRID_STEPS )];
		}
		else 
		{
			for( int i = 0; i < m_cleanBools.Length; i++ )
			{
				m_cleanBools[i] = false;
			}
		}
		m_cleanCount = 0;
	}
	/// <summary>
	/// Stops the screen cleaning, called by the GameScreen when we fall below X% of goo, and the cleaning animation is triggered.
	/// </summary>
	public void StopScreenCleaning()
	{
		Debug.Log("Screen clean complete, begining fade of remaining dirt.");
		ScreenCleaner.instance.PlayWipeAnimation();			// Fire the final screen wipe...
		// Stops Update forcing alpha from screen condition until WipeCleanComplete clears the
		// flag.
		m_EndWipeInProgress = true;							// Tell the script we need final settings at the end of update.
		CancelInvoke ("_CheckImage");
		m_IsCleaning = false;					// Stop us checking if we've cleaned the glass, and stop cleaning when user taps the screen
	}
	/// <summary>
	/// Wipes the clean complete.
	/// Called by ScreenCleaner after the circle-wipe animate has completed. It removes final artifacts of dirt from the screen,
	/// removes final goo, and resets default UI state.
	/// 
	/// Note: The naming conventions are a bit off, all these things are scattered around randomly, but it'll be easy to decouple as long as we keep track of
	/// what this script is doing and why.
	/// </summary>
	public void WipeCleanComplete()
	{
		Color c = m_TargetRenderer.material.color;		// Assert that our existing goo is cleared.
		c.a = 0;
		m_TargetRenderer.material.color = c;
		// Takes the backup goo back to zero together with the visual.
		m_BackupGooValue = 0f;
		m_EndWipeInProgress = false;
		GameUI.Instance.SpiderAttributeGrid.SetupGrid();			// Validate that our UI is aligned correctly to the spider
	}
	/// <summary>
	/// Inter-polations the painting to blend in to the one another.
	/// </summary>
	/// <param name="lViewport">Position of the click when the user is dragging their finger across the screen.</param>
	/// <param name="lInterpolationFactor">How much to smooth off the edges (not provided in this version, and instead we use this to calculate number of loops to do smooth interpolation.</param>
	private void InterpolatedCleaning(Vector3 lViewport, float lInterpolationFactor)
	{
		m_Painter.PaintToTexture(m_LastPosition.x,m_LastPosition.y);											// Smoothing takes a bit of help from the shader too

		// Paints the start point, then the fractional points i/factor for i = 1 up to below
		// factor, then the end point. A factor of 10 adds the nine points 0.1 through 0.9.
		for (int i = 1; i < lInterpolationFactor; i++)
		{
			var lerp = m_LastPosition + (lViewport - m_LastPosition) / lInterpolationFactor * i;
			m_Painter.PaintToTexture(lerp.x,lerp.y);
		}
		
		m_Painter.PaintToTexture(lViewport.x,lViewport.y);
	}
	/// Tracks which grid cells the player has wiped, hands out XP rewards along the way and updates the progress bar.
	/// Loops every 1/30th second (i think this was a performance saving)
	private void _CheckImage()					// Checks how much of the glass the player has cleaned, relative to PERCENT_TO_COMPLETE.
	{
		Vector3 mouse = Input.mousePosition;
		// The first touch overrides the mouse position on touch devices.
		if( Input.touchCount > 0 )
		{
			mouse = Input.touches[0].position;
		}
		float cellHeight = Screen.height * ( 1 / GRID_STEPS );
		float cellWidth = Screen.width * ( 1 / GRID_STEPS );
		int cellX = Mathf.FloorToInt( mouse.x / cellWidth );
		int cellY = Mathf.FloorToInt( mouse.y / cellHeight );
		// Row-major, with row 0 at the bottom of the screen. At 1280x720 a cell is 80x45, so (500,
		// 300) falls in column 6, row 6, giving ID 102.
		int cellID = cellY * (int)GRID_STEPS + cellX;

		if( Input.GetMouseButton (0) || Input.touchCount > 0)
		{
			// Positions that give an ID outside 0 to 255 are ignored.
			if(cellID >= 0 && cellID < m_cleanBools.Length)
			{
				if( m_cleanBools[cellID] == false )
				{
					m_cleanBools[cellID] = true;
					m_cleanCount++;
				}
			}
		}

		float percent = (float)m_cleanCount / (float)m_cleanBools.Length * 100f;							// Determine our percentage based on the bools we've set / unset (could also set a flag to see if we've triggered the complete state if we want to do that.
		// Scales cleaned share to bar points, where PERCENT_TO_COMPLETE counts as 100. 17.5%
		// cleaned gives 50.
		int valueToShow = Mathf.FloorToInt(Mathf.Clamp01(percent / PERCENT_TO_COMPLETE) * 100f);
		if( valueToShow - m_LastRewardPercent >= COST_TO_CLEAR )
		{
			if(PickupEmitter.instance != null
			   && SpiderDataController.Instance.m_SpiderData != null)
			{
				// The integer overload returns 0 to 99. So 1 in 100 pays six pickups and 200 XP,
				// then 1 in 10 of the rest pays two pickups and 40 XP, and otherwise one pickup
				// and 20 XP.
				float rand = UnityEngine.Random.Range(0,100);
					if(rand == 0f)
					{
						PickupEmitter.instance.Burst(Vector3.zero, Pickup.PickupType.XP, 6);
						// XP is credited only after the tutorial; before that the pickups are
						// visual only.
						if(User.Instance.GetBool("TutorialComplete"))
						{
							PlayerDataController.Instance.AddPlayerXP(200);
						}
				}
					else
					{
						rand = UnityEngine.Random.Range(0,10);
						if(rand == 0f)
						{
						PickupEmitter.instance.Burst(Vector3.zero, Pickup.PickupType.XP, 2);
						if(User.Instance.GetBool("TutorialComplete"))
						{
							PlayerDataController.Instance.AddPlayerXP(2*20);
						}
						}
						else
						{
						PickupEmitter.instance.EmitSingle(Vector3.zero, Pickup.PickupType.XP, true);
						if(User.Instance.GetBool("TutorialComplete"))
						{
							PlayerDataController.Instance.AddPlayerXP(COST_TO_CLEAR);
						}
						}
					}
			}
			// Moves on even when no reward was paid, so a skipped reward is not paid later.
			m_LastRewardPercent = valueToShow;
		}
		// The bar shows the dirt that remains: 50 points cleaned shows 0.5.
		GameUI.Instance.ScreenConditionPopup.SetProgressBar( 1f - ((float)valueToShow / 100f) );
	}

	#region
	#region debug.logging helpers
	public static void DebugLog( string lMessage )
	{
	}
	public static void DebugLogWarning( string lMessage )
	{
	}
	public static void DebugLogError( string lMessage )
	{
	}
	#endregion
	#endregion
}
