/*
 * Draws a stretchable web strand from an anchor to a flying target and decides when that strand
 * breaks. ShootWeb aims and extends the strand, then after the extend clip plays it locks the
 * rotation and hands the length to _captureScale. Each late frame the escape strength lengthens
 * that value, and ReelIn shortens it. The strand breaks when the tension value falls to the
 * breaking point or the target gets far enough from the spider. Break releases the target and
 * fades two broken halves, and CustomUpdate resets the strand once it is inactive or has lost its
 * target.
 */
using UnityEngine;
using System.Collections;

public class WebLine : BaseObject {

    public float thickness;

    public GameObject brokenWebSpider;

    public GameObject brokenWebTarget;

    /// <summary>
    /// Sampled at 1 minus the tension value, so full tension reads the start of the gradient; a
    /// value of 0.7 reads position 0.3.
    /// </summary>
    public Gradient tensionColor;

    public Transform tipTransform;

    private const string BREAK_ANIM = "Base Stack";
    private const string EXTEND_ANIM = "Base Stack";
    private const string WOBBLE_ANIM = "Wobble";

    private Animation _anim;

    private TRUFlyer _target;
    private Transform _anchor;

    private SkinnedMeshRenderer _renderer;

    private Material _webMaterial;

    /// <summary>
    /// Rotation captured when the extend clip ends; it is used while _needToUpdateTransform is
    /// false so the strand stops tracking the target.
    /// </summary>
    private Quaternion _rotationLock;

    /// <summary>
    /// Local z scale of the strand once it is locked: escape strength lengthens it and reeling
    /// shortens it.
    /// </summary>
    private float _captureScale;

    private LerpValueControl _tensionControl;

    public float reach = 12f;

    /// <summary>
    /// True while the strand is extending or breaking, when scale and rotation follow the target;
    /// false once the extend clip has ended or after Reset.
    /// </summary>
    private bool _needToUpdateTransform = true;

    private SkinnedMeshRenderer _brokenWebTargetRenderer;
    private SkinnedMeshRenderer _brokenWebSpiderRenderer;
    private Animation _brokenWebTargetAnim;
    private Animation _brokenWebSpiderAnim;

    private Coroutine _deactivateRoutine;

    /// <summary>
    /// Static, so one flag is shared by every WebLine instance.
    /// </summary>
    public static bool isActive {get; private set;}

    protected override void CustomAwake () {
        base.CustomAwake();
        _anim = GetComponent <Animation>();
        _renderer = GetComponent <SkinnedMeshRenderer>();
        _renderer.enabled = false;
        // This is the shared material, so the color and alpha writes below change every renderer
        // that uses it.
        _webMaterial = _renderer.sharedMaterial;

        // Setup positions for breaking web
        if (brokenWebSpider != null || brokenWebTarget != null) {
            // Parks the broken halves far from the play area until a break positions them.
            brokenWebSpider.transform.position = Vector3.right * 300;
            brokenWebTarget.transform.position = Vector3.right * 300;

            _brokenWebTargetRenderer = brokenWebTarget.gameObject.GetComponentInChildren <SkinnedMeshRenderer>();
            _brokenWebTargetAnim = brokenWebTarget.gameObject.GetComponentInChildren <Animation>();

            _brokenWebSpiderRenderer = brokenWebSpider.gameObject.GetComponentInChildren <SkinnedMeshRenderer>();
            _brokenWebSpiderAnim = brokenWebSpider.gameObject.GetComponentInChildren <Animation>();

            _brokenWebTargetRenderer.enabled = false;
            _brokenWebSpiderRenderer.enabled = false;
        }
    }

    protected override void CustomStart () {
        base.CustomStart();
        Debug.Log("WebLine start called.");
        _tensionControl = new LerpValueControl(TRUController.instance.tensionTime);
        Debug.Log("web off");
        if (_brokenWebTargetRenderer != null && _brokenWebSpiderRenderer != null) {
            _brokenWebTargetRenderer.enabled = false;
            _brokenWebSpiderRenderer.enabled = false;
        }
    }

    /// <summary>
    /// Stops a pending delayed deactivation so it can't clear isActive during this new shot, and
    /// releases any target still held.
    /// </summary>
    public void ShootWeb(Transform anchor, TRUFlyer target, System.Action callback) {
        Debug.Log("ShootWeb called");
        if (_deactivateRoutine != null) {
            StopCoroutine(_deactivateRoutine);
            _deactivateRoutine = null;
        }
        // If we still have a target, release it.
        if (_target != null)
            _target.Release();

        isActive = true;
        _needToUpdateTransform = true;
        // Restores full alpha, because _FadeBrokenWeb leaves the shared material faded out.
        _webMaterial.color = Color.white;

        _anchor = anchor;
        _target = target;

        _UpdateTransform ();

        _anim.wrapMode = WrapMode.ClampForever;
        _anim.Play();
        _renderer.enabled = true;

        // Turn off broken rendering
        if (brokenWebSpider != null) {
            Debug.Log("web off");
            _brokenWebTargetRenderer.enabled = false;
            _brokenWebSpiderRenderer.enabled = false;
        }

        // Starts the tension at 1; ReelIn later triggers lower values.
        _tensionControl.Trigger(1f);
        // The callback runs only once the extend clip has finished, and the same coroutine then
        // locks the transform.
        StartCoroutine(_ExtendCompleteCallback(callback));
    }

    protected override void CustomUpdate () {
        base.CustomUpdate();
        if (_renderer.enabled && isActive) {
            _tensionControl.Update(Time.deltaTime);
            // Reaching the breaking point breaks the strand; above it the color follows the
            // tension.
            if (_tensionControl.value <= TRUController.instance.breakingPoint)
                Break();
            else
                _webMaterial.color = tensionColor.Evaluate(1 - _tensionControl.value);
        }

        if (_renderer.enabled) {
            // Covers the case after Break, where _DelayedDeactivate clears isActive 1.25 seconds
            // later, and the case where the target is lost while active.
            if (_target == null || !isActive) {
                Debug.Log("Webline has no target, or is inactive, but is still rendering. Reset it");
                Reset();
            }
        }
    }

    protected override void CustomLateUpdate () {
        base.CustomLateUpdate();

        if (_target != null) {
            // Update the capture scale based on the target's escape strength; not while a break
            // plays out.
            if (isActive && _deactivateRoutine == null) {
                // For example, an escape strength of 0.2 outside a boss wave adds 0.2 to the z
                // scale per second; in a boss wave it is scaled by bossDifficultyMod.
                _captureScale += TRUController.instance.flyerEscapeStrength * (TRUController.instance.isBossWave? TRUController.instance.bossDifficultyMod : 1f) * Time.deltaTime;

                // Check to see if it's flown out of the webline
                if (Vector3.Distance(TRUSpider.instance.transform.position,_target.transform.position) >= _target.escapeDistance) {
                    Break();
                }
            }

            _UpdateTransform ();
        }
    }

    private void _UpdateTransform () {
        // The strand always starts at the anchor; only its rotation and length depend on the mode
        // below.
        _transform.position = _anchor.position;

        if (!_needToUpdateTransform) {
            _transform.rotation = _rotationLock;
            _transform.localScale = new Vector3(thickness, thickness, _captureScale);
        }
        else if (_target != null && _anchor != null) {
            // Length is the anchor-to-target distance over reach, so a distance of 6 with reach 12
            // gives a z scale of 0.5.
            _transform.localScale = new Vector3(
                thickness,
                thickness,
                (_target.transform.position - _anchor.position).magnitude/reach
            );

            // Set the transform's rotation to look at the target.
            _transform.rotation = Quaternion.LookRotation(_transform.position - _target.transform.position);
        }

        // Update the positions of the breaking virals
        if (brokenWebSpider != null) {
            // Each broken half gets half the strand length, so 0.5 becomes 0.25: one half hangs
            // from the spider and one from the target.
            Vector3 virScale = _transform.localScale;
            virScale.z *= 0.5f;

            brokenWebSpider.transform.position = _transform.position;
            brokenWebSpider.transform.rotation = _transform.rotation;
            brokenWebSpider.transform.localScale = virScale;

            // Only update the target transform if it exists
            if (brokenWebTarget != null && _target != null) {
                brokenWebTarget.transform.position = _target.transform.position;
                brokenWebTarget.transform.rotation = _transform.rotation;
                brokenWebTarget.transform.localScale = virScale;
            }
        }
    }

    /// <summary>
    /// Releases the target at once, but isActive stays true for 1.25 seconds so the broken
    /// animation can play before CustomUpdate resets.
    /// </summary>
    public void Break () {
        // See if we have a target to release
        if (_target != null)
            _target.Release ();

        UISoundPlayer.PlaySound("TRUTargetMiss",1f);

        // Show the broken animation
        if (brokenWebSpider != null) {
            // Both halves restart from just after the start of the break clip on every break.
            _brokenWebTargetAnim[BREAK_ANIM].time = 0.01f;
            _brokenWebSpiderAnim[BREAK_ANIM].time = 0.01f;
            _brokenWebTargetAnim.Play();
            _brokenWebSpiderAnim.Play();
            // The fade lasts exactly as long as the target half's break clip.
            StartCoroutine(_FadeBrokenWeb(_brokenWebTargetAnim[BREAK_ANIM].length));
        }
        else {
            // With no broken halves there is nothing to show, so the strand simply disappears.
            _renderer.enabled = false;
        }

        _deactivateRoutine = StartCoroutine(_DelayedDeactivate(1.25f));

        // Lets the broken halves follow the target's live position while they fade.
        _needToUpdateTransform = true;
    }

    private IEnumerator _DelayedDeactivate (float delay) {
        yield return new WaitForSeconds(delay);
        isActive = false;
    }

    public void ReelIn () {
        if (TRUController.instance.isBossWave)
            StartCoroutine(_ReelingIn(TRUController.instance.reelDuration, TRUController.instance.reelStrength * (1 + (1-TRUController.instance.bossDifficultyMod)*0.5f)));
        else
            StartCoroutine(_ReelingIn(TRUController.instance.reelDuration, TRUController.instance.reelStrength));
        // Each reel passes the current tension value minus tensionModifier to the tension control,
        // pushing it toward the breaking point.
        _tensionControl.Trigger(_tensionControl.value - TRUController.instance.tensionModifier);
    }

    public void Reset () {
        Debug.Log("Resetting the Webline.");
        _renderer.enabled = false;
        isActive = false;
        // Cleared so that a later _UpdateTransform uses the lock values and doesn't track a
        // target.
        _needToUpdateTransform = false;
        _target = null;

        if (_brokenWebTargetRenderer != null) {
            Debug.Log("web off");
            _brokenWebTargetRenderer.enabled = false;
            _brokenWebSpiderRenderer.enabled = false;
        }
    }

    private IEnumerator _ReelingIn (float duration, float strength) {
        float elapsed = 0;
        while (elapsed < duration) {
            elapsed += Time.deltaTime;

            // Shortens the locked strand by strength per second over the reel duration.
            _captureScale -= strength * Time.deltaTime;

            // Stops early once the strand breaks or loses its target, so a dead strand isn't
            // shortened.
            if (!isActive || _target == null) {
                break;
            }

            yield return null;
        }
    }

    private IEnumerator _ExtendCompleteCallback (System.Action callback) {
        // Waits for the extend clip's length, which matches the length of the break clip it shares
        // a name with.
        yield return new WaitForSeconds(_anim[EXTEND_ANIM].length);
        callback ();
        _anim.CrossFade(WOBBLE_ANIM);
        _anim[WOBBLE_ANIM].wrapMode = WrapMode.Loop;
        _needToUpdateTransform = false;

        // Lock in our rotation and scale
        _rotationLock = _transform.rotation;
        // Starts escape tracking from the length the strand had when it finished extending.
        _captureScale = _transform.localScale.z;
    }

    private IEnumerator _FadeBrokenWeb (float duration) {
        float elapsed = 0;
        Color col = _webMaterial.color;
        col.a = 1;
        _webMaterial.color = col;
        while (elapsed < duration) {
            elapsed += Time.deltaTime;

            // Fade out the web over time
            float prog = Mathf.Clamp01(elapsed/duration);
            col = _webMaterial.color;
            col.a = 1-prog;
            _webMaterial.color = col;

            // On the first frame, this swaps the solid strand for the positioned broken halves;
            // after that the check is skipped.
            if (!_brokenWebTargetRenderer.enabled) {
                _UpdateTransform();
                _renderer.enabled = false;
                Debug.Log("Render on from fade broken.");
                _brokenWebTargetRenderer.enabled = true;
                _brokenWebSpiderRenderer.enabled = true;
            }

            yield return null;
        }

        Debug.Log("web off");
        // Hides the halves and stops their clips once the fade completes.
        _brokenWebTargetRenderer.enabled = false;
        _brokenWebSpiderRenderer.enabled = false;

        // Stop the animations as well
        _brokenWebTargetAnim.Stop();
        _brokenWebSpiderAnim.Stop();
    }
}
