/*
 * Plays particle systems by name. Awake caches each system's object name, and Trigger plays every
 * system whose name matches ignoring case, or the first system when no name is given.
 */
using UnityEngine;
using System;

public class SpecialSpitParticles : BaseObject {
    public ParticleSystem[] _particles;
    string[] _names;

    protected override void CustomAwake() {
        base.CustomAwake();

        _names = new string[_particles.Length];

        for (int i = 0; i < _particles.Length; i++) {
            _names[i] = _particles[i].transform.name;
        }
    }

    public void Trigger(string name) {
        if (_names == null || _names.Length == 0) return;

        if (string.IsNullOrEmpty(name)) {
            name = _names[0];
        }

        for (int i = 0; i < _names.Length; i++) {
            if (_names[i].Equals(name, StringComparison.OrdinalIgnoreCase)) {
                _particles[i].Play();
            }
        }

    }

}
