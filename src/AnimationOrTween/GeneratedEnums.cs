/*
 * Integer enums for play direction and the enable and disable conditions; disable values reuse
 * Direction's signs.
 */
namespace AnimationOrTween
{
	public enum Direction : int
	{
		Reverse = -1,
		Toggle  =  0,
		Forward =  1,
	}

	public enum DisableCondition : int
	{
		DisableAfterReverse = -1,
		DoNotDisable        =  0,
		DisableAfterForward =  1,
	}

	public enum EnableCondition : int
	{
		DoNothing           = 0,
		EnableThenPlay      = 1,
		IgnoreDisabledState = 2,
	}
}
