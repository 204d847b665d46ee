using UnityEngine;

/// <summary>
/// Handles various debugging and testing code
/// </summary>
public class TestController : MonoBehaviour 
{
    public Collider wallCollider;
    public Transform testPredator;
    public DropableFood _testFood;
	
    /// <summary>
    /// Monobehaviour call to perform any update and process input actions to start the environment test off.
    /// </summary>
    void Update()
    {
        if (Input.GetKey(KeyCode.S))
        {
            // Eases time scale toward quarter speed while S is held and back to normal otherwise,
            // instead of snapping.
            Time.timeScale = Mathf.Lerp(Time.timeScale, 0.25f, 0.025f);
        }
        else
        {
            Time.timeScale = Mathf.Lerp(Time.timeScale, 1f, 0.05f);
        }

        // With A held, click resets the test food, dragging moves it along the wall, and release
        // drops it.
        if (Input.GetMouseButtonDown(0) && Input.GetKey(KeyCode.A))
        {
            _testFood.Reset();
            _testFood.SetPredator(testPredator); 
        }

        if (Input.GetMouseButton(0) && Input.GetKey(KeyCode.A))
        {
            Ray lRay = Camera.main.ViewportPointToRay(Util.ScreenToViewport(Input.mousePosition));

            RaycastHit[] hits = Physics.RaycastAll(lRay, 500f);
            foreach (RaycastHit hit in hits)
            {
                // Only hits on the wall collider move the food, so other colliders along the ray
                // are ignored.
                if (hit.collider == wallCollider)
                {
                    _testFood.SetPosition(hit.point);
                }
            }
        }

        if (Input.GetMouseButtonUp(0) && Input.GetKey(KeyCode.A))
        {
            _testFood.Drop();
        }
    }

    /// <summary>
    /// Monobehaviour call to perform debug process input actions.
    /// </summary>
    void OnGUI()
    {
        // Each button is placed 30 pixels below the previous one by incrementing the tracker.
        int lTracker = 0;

        if (GUI.Button(new Rect(10f, 10 + lTracker++ * 30, 200, 25), "Kill"))
        {
            _testFood.Capture();
        }
        if (GUI.Button(new Rect(10f, 10 + lTracker++ * 30, 200, 25), "Finish"))
        {
            _testFood.KillingBlow();
        }
    }
}
