/** Simple script. Puts this object on a wave motion.
 * */
public class Wobble : BaseObject
{
    public float strength; //How strong the wobble motion is (on local x axis)
    public float speed; //How quicky the _timer ticks
    private float _timer; //Used to give the sine function something to chew on

    protected override void CustomLateUpdate()
    {
        base.CustomLateUpdate();
        base.CustomLateUpdate();
        // Speed is in radians per second. For example, speed 3.14 gives one full swing about every
        // 2 seconds.
        _timer += (speed * UnityEngine.Time.deltaTime); //A this point, you can either have the timer tick outside the method or not, doesn't matter
        // Rebuilt from the start position each frame, so the object stays within ±strength and
        // does not drift.
        _transform.position = _initialPosition + (_transform.right * UnityEngine.Mathf.Sin(_timer) * strength); //Bob along x axis
    }
}
