/*
 * Keeps every child renderer's material one render queue step in front of or behind a UI widget's
 * draw call, rechecked on each physics step.
 */
using UnityEngine;

public class RenderQueueModifier : MonoBehaviour {

    public enum RenderPosition{
        FRONT,
        BACK,
    };

    public UIWidget m_Target;
    public RenderPosition m_Position;
        
    Renderer[] m_Renderers;
    int m_LastQueue = 0;
    

	void Start () {
        m_Renderers = GetComponentsInChildren<Renderer>();
	}
	
	void FixedUpdate () {
        if (m_Target == null || m_Target.drawCall == null) return;

        int renderQueue = m_Target.drawCall.renderQueue;

        // FRONT adds 1 and BACK subtracts 1; a draw call at 3000 gives 3001 or 2999.
        renderQueue += ((int)m_Position == (int)RenderPosition.FRONT) ? 1 : -1;

        // Materials are rewritten only when the computed queue changes.
        if(m_LastQueue != renderQueue){
            m_LastQueue = renderQueue;
            foreach(Renderer renderer in m_Renderers){
		        renderer.material.renderQueue = m_LastQueue;
            }
        }
	}
}
