[UnityEngine.RequireComponent(typeof(UnityEngine.TextMesh))]
public class RisingText : BaseObject
{
    private UnityEngine.Vector3 _direction; //Which way the text rises (with speed)
    public UnityEngine.Color colour = UnityEngine.Color.white; //The color
    private float _alpha; //A=[0,1] affects the colour's alpha
    private float _duration; //How long it lives for (in seconds)
    private float _timer; //Internal countdown timer 
    private UnityEngine.Camera _cam; //The Camera we're using

    protected override void CustomStart()
    {
        base.CustomStart();
        _alpha = 1;//Starting alpha
        _cam = UnityEngine.Camera.main; //Cache, we're going to reference this lots.
        _direction = UnityEngine.Vector3.up; //Primary direction of travel
    }

    protected override void CustomUpdate()
    {
        base.CustomUpdate();
        //Tick we position
        transform.position += (_direction * UnityEngine.Time.deltaTime);
        //Do alpha / fade
        _timer -= UnityEngine.Time.deltaTime;
        // Example: duration 2 with 0.5 s gone gives alpha 0.75. Setup needs a duration above zero,
        // or alpha is not a number and never reaches zero.
        _alpha = _timer / _duration; //[0 .. 1]
        renderer.material.color = new UnityEngine.Color(colour.r, colour.g, colour.b, _alpha);

        if (_alpha <= 0)//Duration over
        {
            // Destroy waits until the frame ends, so the rest of this update still runs.
            UnityEngine.Object.Destroy(_gameObject); //Cleaner to destory at end of loop.
        }

        //Final part is to make the text turn ro face the Camera
        transform.LookAt(_cam.transform.position);
        // This replaces the LookAt rotation, so the text stays parallel to the camera's view.
        transform.rotation = _cam.transform.rotation;
    }

    public void Setup(string text, float duration, float rise_speed)
    {
        GetComponent<UnityEngine.TextMesh>().text = text;

        _duration = duration;
        _timer = _duration;
        _direction = new UnityEngine.Vector3(0, rise_speed, 0);
    }
}
