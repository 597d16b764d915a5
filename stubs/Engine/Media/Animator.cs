// Stand-in for UnityEngine.Animator and AnimatorStateInfo (Unity's animation module): there is no state
// machine; it keeps the parameters, the triggers (set until ResetTrigger; GetBool reads them, as in Unity)
// and the state last named by Play, so hosts and tests can read what the scripts asked for.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        private readonly string _name;

        internal AnimatorStateInfo(string name, float normalizedTime)
        {
            _name = name;
            this.normalizedTime = normalizedTime;
        }

        public float normalizedTime { get; private set; }

        public bool IsName(string name)
        {
            return _name != null && _name == name;
        }
    }

    public class Animator : Behaviour
    {
        [NonSerialized] private Dictionary<string, bool> _bools;
        [NonSerialized] private Dictionary<string, int> _ints;
        [NonSerialized] private Dictionary<string, float> _floats;
        [NonSerialized] private HashSet<string> _triggers;
        [NonSerialized] private string _state;
        [NonSerialized] private float _stateStart;
        [NonSerialized] private float _stateOffset;

        public float speed { get; set; } = 1f;

        public void SetTrigger(string name)
        {
            Triggers.Add(name);
        }

        public void ResetTrigger(string name)
        {
            Triggers.Remove(name);
        }

        public void SetBool(string name, bool value)
        {
            Bools[name] = value;
        }

        public bool GetBool(string name)
        {
            bool value;
            return Bools.TryGetValue(name, out value) ? value : Triggers.Contains(name);
        }

        public void SetInteger(string name, int value)
        {
            Ints[name] = value;
        }

        public int GetInteger(string name)
        {
            int value;
            return Ints.TryGetValue(name, out value) ? value : 0;
        }

        public void SetFloat(string name, float value)
        {
            Floats[name] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            return Floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void Play(string stateName)
        {
            Play(stateName, -1, float.NegativeInfinity);
        }

        public void Play(string stateName, int layer)
        {
            Play(stateName, layer, float.NegativeInfinity);
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
            // The layer argument is ignored here; Unity plays the state on that layer.
            _state = stateName;
            _stateStart = Time.time;
            // NegativeInfinity always restarts the state at 0 here; Unity instead continues a
            // state that is already playing from its current time.
            _stateOffset = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
        }

        // Without clips a state has no length: normalizedTime counts seconds since Play.
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            // layerIndex is ignored; Unity returns the state of that layer.
            return new AnimatorStateInfo(_state, _stateOffset + (Time.time - _stateStart) * speed);
        }

        private Dictionary<string, bool> Bools
        {
            get { return _bools ?? (_bools = new Dictionary<string, bool>()); }
        }

        private Dictionary<string, int> Ints
        {
            get { return _ints ?? (_ints = new Dictionary<string, int>()); }
        }

        private Dictionary<string, float> Floats
        {
            get { return _floats ?? (_floats = new Dictionary<string, float>()); }
        }

        private HashSet<string> Triggers
        {
            get { return _triggers ?? (_triggers = new HashSet<string>()); }
        }
    }
}
