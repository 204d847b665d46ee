using UnityEngine;

/// <summary>
/// Marks where the screen is touched: on each new touch the marker jumps under the finger in the
/// UI camera's space and plays its pop (scale) and fade (alpha) tweens.
/// </summary>
public class TapLocator : MonoBehaviour
{
	[SerializeField] private TweenScale m_PopTween = null;
	[SerializeField] private TweenAlpha m_FadeTween = null;

	private void Update()
	{
		if (!Input.GetMouseButtonDown(0))
		{
			return;
		}

		Camera lUICamera = SingletonMonoBehaviour<UI>.Instance.UICamera;
		Vector3 lViewport = lUICamera.ScreenToViewportPoint(Input.mousePosition);
		Vector3 lPosition = lUICamera.ViewportToWorldPoint(lViewport);
		// Keeps the marker on the UI plane.
		lPosition.z = transform.position.z;
		transform.position = lPosition;

		PlayTween(m_PopTween);
		PlayTween(m_FadeTween);
	}

	private void PlayTween(UITweener lTween)
	{
		if (lTween == null)
		{
			return;
		}
		lTween.ResetToBeginning();
		lTween.PlayForward();
	}
}
