// Stand-in for UnityEngine.Animation, AnimationState, AnimationClip and WrapMode (Unity's legacy animation
// module): keeps which clip plays, its time in virtual (scaled) time and the queue of PlayQueued clips;
// a clip that does not loop stops after its length. It moves nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }

    public class AnimationClip : Object
    {
        private float _length;

        public AnimationClip()
        {
        }

        // Stand-in only: Unity computes the length from the clip's curves, which the start cannot give.
        public AnimationClip(string name, float length, WrapMode wrapMode = WrapMode.Default)
        {
            this.name = name;
            _length = length;
            this.wrapMode = wrapMode;
        }

        public float length
        {
            get { return _length; }
        }

        public WrapMode wrapMode { get; set; }
    }

    public class AnimationState
    {
        internal AnimationState(string name, AnimationClip clip)
        {
            this.name = name;
            this.clip = clip;
            speed = 1f;
        }

        public string name { get; set; }
        public AnimationClip clip { get; private set; }
        public bool enabled { get; set; }
        public float time { get; set; }
        public float speed { get; set; }

        public float length
        {
            get { return clip.length; }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 1f; }
            set { time = value * length; }
        }

        internal bool Loops
        {
            get { return clip.wrapMode == WrapMode.Loop || clip.wrapMode == WrapMode.PingPong; }
        }
    }

    public class Animation : Behaviour
    {
        // What the editor would hold: the default clip and the named clips.
        private AnimationClip _clip;
        private List<string> _clipNames = new List<string>();
        private List<AnimationClip> _clips = new List<AnimationClip>();

        [NonSerialized] private Dictionary<string, AnimationState> _states;
        [NonSerialized] private AnimationState _current;
        [NonSerialized] private Queue<AnimationState> _queue;

        public WrapMode wrapMode { get; set; }

        public AnimationClip clip
        {
            get { return _clip; }
            set
            {
                _clip = value;
                if (value != null && GetClip(value.name) == null) AddClip(value, value.name);
            }
        }

        public bool isPlaying
        {
            get { return _current != null; }
        }

        public AnimationState this[string name]
        {
            get
            {
                AnimationState state;
                return name != null && States.TryGetValue(name, out state) ? state : null;
            }
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            _clipNames.Add(newName);
            _clips.Add(clip);
            States[newName] = new AnimationState(newName, clip);
            if (_clip == null) _clip = clip;
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState state = this[name];
            return state != null ? state.clip : null;
        }

        public bool IsPlaying(string name)
        {
            return _current != null && _current.name == name;
        }

        public bool Play()
        {
            return _clip != null && Play(_clip.name);
        }

        public bool Play(string animation)
        {
            AnimationState state = Find(animation);
            if (state == null) return false;
            Stop();
            Begin(state);
            return true;
        }

        // Unity's default queue mode: starts once the playing clip and those queued before it end.
        public AnimationState PlayQueued(string animation)
        {
            AnimationState state = Find(animation);
            if (state == null) return null;
            if (_current == null) Begin(state);
            else Queue.Enqueue(state);
            return state;
        }

        /// <summary>
        /// The stopped state keeps its time here; Unity rewinds a stopped animation to its start.
        /// </summary>
        public void Stop()
        {
            if (_current != null) _current.enabled = false;
            _current = null;
            Queue.Clear();
        }

        public void Rewind()
        {
            // Only the playing state is rewound; Unity's Rewind rewinds every animation.
            if (_current != null) _current.time = 0f;
        }

        private void Update()
        {
            if (_current == null) return;
            _current.time += Time.deltaTime * _current.speed;
            // A clip set to ClampForever ends here as Once does; in Unity it holds its last frame
            // and keeps playing, so isPlaying stays true.
            if (_current.Loops || wrapMode == WrapMode.Loop || _current.time < _current.length) return;
            _current.time = _current.length;
            _current.enabled = false;
            _current = null;
            if (Queue.Count > 0) Begin(Queue.Dequeue());
        }

        private void OnDisable()
        {
            Stop();
        }

        private void Begin(AnimationState state)
        {
            state.time = 0f;
            state.enabled = true;
            _current = state;
        }

        // Like Unity, a disabled or inactive Animation plays nothing.
        private AnimationState Find(string name)
        {
            if (!isActiveAndEnabled) return null;
            AnimationState state = this[name];
            if (state == null) Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!");
            return state;
        }

        private Dictionary<string, AnimationState> States
        {
            get
            {
                if (_states == null)
                {
                    _states = new Dictionary<string, AnimationState>();
                    for (int i = 0; i < _clipNames.Count && i < _clips.Count; i++)
                    {
                        if (_clips[i] != null) _states[_clipNames[i]] = new AnimationState(_clipNames[i], _clips[i]);
                    }
                }
                return _states;
            }
        }

        private Queue<AnimationState> Queue
        {
            get { return _queue ?? (_queue = new Queue<AnimationState>()); }
        }
    }
}
