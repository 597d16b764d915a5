// Stand-in for UnityEngine.MonoBehaviour (Unity core module): the base of scripts, with coroutines
// and Invoke, run by EngineHost's frame loop.
using System.Collections;

namespace UnityEngine;

public class MonoBehaviour : Behaviour
{
    public Coroutine StartCoroutine(IEnumerator routine) => Coroutines.Start(this, routine, null);

    public void StopCoroutine(Coroutine routine) => Coroutines.Stop(this, c => ReferenceEquals(c, routine));

    // Calls the method after time seconds of (scaled) time.
    public void Invoke(string methodName, float time) => Invokes.Add(this, methodName, time);
}
