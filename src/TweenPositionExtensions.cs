using UnityEngine;

public static class TweenPositionExtensions
{
	/// <summary>
	/// Resets the tweener to the start of the end, according to its direction.
	/// </summary>
	public static void ResetToEnd(this UITweener lTweener)
	{
		// The direction is saved before PlayReverse and restarting change it.
		AnimationOrTween.Direction direction = lTweener.direction;
		
		lTweener.PlayReverse(); // go to the end, quickly
		lTweener.ResetToBeginning(); // set it to where it started
		
		// Only forward tweeners are started again; reversed ones are left reset.
		if(direction == AnimationOrTween.Direction.Forward)
			lTweener.PlayForward();
	}
}
