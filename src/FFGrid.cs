/*
 * Reshapes the children of a scroll view's content each frame by where they sit in the panel.
 * LateUpdate measures each child's fraction of the way across the panel's world corners along the
 * scroll axis. It feeds that fraction to three curves for a sideways offset, scale and alpha. Init
 * caches children and widgets and reruns whenever the child count changes, and scroll movement
 * drives a click sound.
 */
using UnityEngine;

public class FFGrid : MonoBehaviour
{
	public AnimationCurve m_Curve;
	public AnimationCurve m_AlphaCurve;
	public AnimationCurve m_PositionCurve;
	public float m_PositionScale = 1f;
	[SerializeField] private UITable m_UpdateTable = null;
	UIScrollView m_ScrollView;
	UIPanel m_Panel;
	Vector3[] m_Corners;
	Transform m_Transform;
	float m_PositionNormalized;
	Vector3 m_LastPosition = Vector3.zero;
	
	Transform[] m_TransformList;
	UIWidget[] m_WidgetList;
	float m_Clicker;
	
	void Awake()
	{
		m_Transform = GetComponent<Transform>();
		m_ScrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
		m_Panel = NGUITools.FindInParents<UIPanel>(gameObject);
	}
	
	void OnDisable()
	{
		m_TransformList = null;
		m_WidgetList = null;
	}
	
	void LateUpdate()
	{
		if( m_UpdateTable != null ){
			m_UpdateTable.Reposition();
		}
		
		Transform t = null;
		Vector3 scale = Vector3.one;
		Vector3 pos;
		float lerp = 0f;
		
		// Rebuilding when counts differ keeps m_WidgetList indexable by child index below.
		// OnDisable clears it, so re-enabling also rebuilds.
		if( m_WidgetList == null || m_Transform.childCount != m_WidgetList.Length )
		{
			Init();	
		}
			
		m_Corners = m_Panel.worldCorners;
		if( m_ScrollView.movement == UIScrollView.Movement.Horizontal ){
			// This is the inverse of the panel's width, so a child at the far corner maps to 1.
			// For example, corners at x 0 and 4 give 0.25.
			m_PositionNormalized = ( 1f / ( m_Corners[2].x - m_Corners[0].x ) );
		}else{
			m_PositionNormalized = ( 1f / ( m_Corners[2].y - m_Corners[0].y ) );
		}
		
		for( int i=0; i < m_Transform.childCount; i++)
		{
			t = m_Transform.GetChild(i);
			pos = t.localPosition;
			
			if( m_ScrollView.movement == UIScrollView.Movement.Horizontal ){
				// Continuing that example, a child at world x 1 gets lerp 0.25.
				lerp = m_PositionNormalized * ( t.position.x - m_Corners[0].x );
				pos.y = m_PositionScale * m_PositionCurve.Evaluate(lerp);
			}else{
				lerp = m_PositionNormalized * ( t.position.y - m_Corners[0].y );
				pos.x = m_PositionScale * m_PositionCurve.Evaluate(lerp);
			}
			
			t.localPosition = pos;
			t.localScale = scale * m_Curve.Evaluate(lerp);
			
			if( m_WidgetList[ i ] != null ){
				m_WidgetList[ i ].alpha = m_AlphaCurve.Evaluate(lerp);
			}
		}
		
		MovmentAudioCallback();
	}
	
	public void Init()
	{
		Transform t = null;
		int count = m_Transform.childCount;
		m_TransformList = new Transform[ count ];
		m_WidgetList = new UIWidget[ count ];
		
		for( int i=0; i < count; i++)
		{
			t = m_TransformList[ i ] = m_Transform.GetChild( i );
			m_WidgetList[ i ] = t.GetComponent<UIWidget>();
		}
		
		// The spring targets the position from before the shift below. m_LastPosition is then
		// reset so the movement sound measures from the shifted position.
		SpringPanel.Begin( m_ScrollView.panel.gameObject, m_ScrollView.transform.localPosition, 10f ).strength = 10f;
		m_ScrollView.transform.localPosition = new Vector3( m_ScrollView.transform.localPosition.x, m_ScrollView.transform.localPosition.y - m_ScrollView.bounds.size.y, 0f );		
		m_LastPosition = m_ScrollView.transform.position;
	}
	
	public void ResetPosition()
	{
		if( m_ScrollView != null ){
			m_ScrollView.ResetPosition();
		}
	}
	
	void MovmentAudioCallback(){
		
		if( m_ScrollView != null ){
			float dist = 0f;
			
			if( m_ScrollView.movement == UIScrollView.Movement.Horizontal ){
				dist = Mathf.Abs( m_LastPosition.x - m_ScrollView.transform.position.x ) * 10;
			}else{
				dist = Mathf.Abs( m_LastPosition.y - m_ScrollView.transform.position.y ) * 10;
			}
		
			// Movement is scaled by ten and accumulated. A move of 0.15 adds 1.5, plays one click
			// and leaves 0.5. Anything above 2 plays one click and resets to zero.
			m_Clicker += dist;
			if( m_Clicker > 1 ){
				if( m_Clicker > 2 ){
					m_Clicker = 0;
				}else{
					m_Clicker--;
				}
				SingletonMonoBehaviour<UI>.Instance.m_RadialMenuAudio_MoveLight.PlayClip(null);
			}
		
			m_LastPosition = m_ScrollView.transform.position;		
		}
	}
}
