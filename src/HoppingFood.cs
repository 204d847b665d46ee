using System;
using UnityEngine;
using System.Collections;

/// <summary>
/// A piece of food that bounces around like a grasshopper when it isn't in use
/// </summary>
public class HoppingFood : DropableFood
{
    /// <summary>
    /// Monobehaviour call to perform custom setup used for debugging and error checking.
    /// </summary>
    protected override void CustomAwake()
    {
        base.CustomAwake();

        // Expects a RangeMarker in the scene; the jump code reads its height, so without one
        // jumping would throw.
        _ranger = FindObjectOfType(typeof(RangeMarker)) as RangeMarker;
        //Search range always factors in the speed of the pred
        _rangeToTarget = moveSpeed * 0.1f;
    }
    
    /// <summary>
    /// Called during DrawDebug to draw any spider specific debug indicators.
    /// </summary>
    protected override void DrawDebug()
    {
        base.DrawDebug();

        Util.DrawCross(_target, _rangeToTarget, Color.magenta);
        Util.DrawCircle(_target, _rangeToTarget, 8, Color.magenta);
    }
    
    /// <summary>
    /// Called when the food is spawned by a user input.
    /// </summary>
    protected override void OnShot()
    {
        base.OnShot();
        
        //To make this consistent, if we've shot out the food we trigger this behaviour.
        Drop();
    }

    /// <summary>
    /// Called when the food lands on the ground.
    /// </summary>
    protected override void OnLanded()
    {
        base.OnLanded();

        if (!_deadOnLanding)
        {
            // The first hop starts 0.75 seconds after landing; food that dies on landing never
            // starts hopping.
            Invoke("_RandomTarget", 0.75f);
        }
    }

    /// <summary>
    /// Called when the pred is spooked.
    /// </summary>
    protected override void OnSpookedStart()
    {
        base.OnSpookedStart();

        isSpooked = true;
        // Cancels any queued hop so a spooked creature does not jump away mid-reaction.
        CancelInvoke();
    }

    /// <summary>
    /// Called when the food stops being spooked.
    /// </summary>
    protected override void OnSpookedEnd()
    {
        base.OnSpookedEnd();
        _mecanim.enabled = true;

        isSpooked = false;
        if (isAlive && !_moving)
        {
            Invoke("_RandomTarget", UnityEngine.Random.Range(_minDelay, _maxDelay));
        }
    }

    /// <summary>
    /// Called when the food is slammed
    /// </summary>
    protected override void OnCapture()
    {
        base.OnCapture();
        CancelInvoke();

        _mecanim.enabled = true;
    }

    /// <summary>
    /// Over-ride for custom behaviour for last chance flees
    /// </summary>
    public override void LastChanceFlee()
    {
        base.LastChanceFlee();
    }

    /// <summary>
    /// Called to get a random position and jump to it.
    /// </summary>
    private void _RandomTarget()
    {
        StartCoroutine(_JumpToTarget(_GetRandomPosInRange(), 10f, 0.75f));
    }

    /// <summary>
    /// Handles the animation of a jump to the target location.
    /// </summary>
    /// <param name="target">The target coordinates to jump to.</param>
    /// <param name="height">The height of the jump, how "floaty" it is.</param>
    /// <param name="time">Time to complete in secs, takes it out of "physics" territory.</param>
    /// <returns>Coroutine enumerator.</returns>
    private IEnumerator _JumpToTarget(Vector3 target, float height, float time)
    {
        float elapsed = 0f;
        Vector3 initPos = transform.position;
        this._target = target;
        // The landing point is flattened to the range marker's height so every hop ends on the
        // same ground plane.
        this._target.y = _ranger.transform.position.y;

        transform.rotation = Quaternion.LookRotation(target - initPos, Vector3.up);
        _mecanim.SetBool(_movingParamBool, true);

        _moving = true;


        while (elapsed < time)
        {
            elapsed += Time.deltaTime;
            float prog = elapsed / time;

            // The sine term is zero at both ends and peaks at the middle, e.g. a height of 10
            // lifts the creature 10 units at prog 0.5.
            transform.position = Vector3.Lerp(initPos, _target, prog) + 
                                 Vector3.up * height * Mathf.Sin(prog * Mathf.PI);

            // The landing animation and sound start in the last tenth of the jump so they line up
            // with touchdown.
            if (prog >= 0.9f)
            {
                _mecanim.SetBool(_movingParamBool, false);

                if (_dropAudio != null && !_dropAudio.isPlaying)
                {
                    _dropAudio.Play();
                }
            }
            yield return null;
        }

        //Make sure it hits the nail
        transform.position = _target;
        _moving = false;

        // The next hop is only queued while alive and not spooked, which ends the hopping loop.
        if (isAlive && !isSpooked)
        {
            Invoke("_RandomTarget", UnityEngine.Random.Range(_minDelay, _maxDelay));
        }
    }
}
