/*
 * Turns a dial under the pointer and converts its rotation into a temperature for the condition
 * screen. OnPress records the dial's screen centre and the angle between the dial and the pointer.
 * OnDrag rotates the dial by the pointer's angle plus that offset, then SetTemperature maps the
 * angle onto the spider's temperature span. During the thermostat tutorial step, dragging also
 * skips that step.
 */
using UnityEngine;

public class Thermostat : MonoBehaviour
{
// Attributes ==================================================================================
    #region Attributes

    [Header("Camera used to render the UI")]
    [SerializeField] private Camera m_UICam;
    [SerializeField] private ConditionScreen m_ConditionScreen;

    private float m_OriginalTemp;

    private Vector3 m_ScreenPos;
    private float m_AngleOffset;

    #endregion

// Interaction Methods =========================================================================
    #region Interaction Methods

    /// <summary>
    /// When the dial has been pressed on.
    /// </summary>
    private void OnPress() {
        m_ScreenPos = m_UICam.WorldToScreenPoint(transform.position);
        Vector3 lVecDist = Input.mousePosition - m_ScreenPos;
        // The offset stops the dial from jumping: a dial at 30 degrees and a pointer at 90 give
        // -60, so dragging the pointer to 100 turns the dial to 40.
        m_AngleOffset = (Mathf.Atan2(transform.right.y, transform.right.x) - Mathf.Atan2(lVecDist.y, lVecDist.x)) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// When the dial is being dragged.
    /// </summary>
    private void OnDrag() {
        Vector3 lVecDist = Input.mousePosition - m_ScreenPos;
        float lAngle = Mathf.Atan2(lVecDist.y, lVecDist.x) * Mathf.Rad2Deg;
        transform.eulerAngles = new Vector3(0f, 0f, lAngle + m_AngleOffset);

        SetTemperature();

        if(!SingletonMonoBehaviour<User>.Instance.GetBool("ConditionTutorialComplete") && SingletonMonoBehaviour<TutorialUI>.Instance.GetTutorialTag().Equals("SpiderTutorial_Thermostat")) {
            SingletonMonoBehaviour<UI>.Instance.TutorialPopup.ResetRightHand();
            SingletonMonoBehaviour<UI>.Instance.TutorialPopup.InstantSkip();
        }
    }
    
    #endregion

// Custom Methods ==============================================================================
    #region Custom Methods

    /// <summary>
    /// Sets the temperature associated with the dials position.
    /// </summary>
    private void SetTemperature() {
        // Degrees per temperature unit, so max and min must differ. With min 10 and max 40 it is
        // 12: 0 degrees sets 40, 120 degrees sets 30 and 359 degrees sets about 10.1.
        float lMultiplier = 360f / (SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_MaxTemp - SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_MinTemp);
        float lTemp = (transform.eulerAngles.z / lMultiplier);
        m_ConditionScreen.SetTemperature(SingletonMonoBehaviour<SpiderDataController>.Instance.m_SpiderData.m_MaxTemp - lTemp);
    }
    
    #endregion
}
