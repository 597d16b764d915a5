// Stand-in for UnityEngine.Serialization.FormerlySerializedAs (Unity core module): a marker only.
using System;

namespace UnityEngine.Serialization;

[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
public class FormerlySerializedAsAttribute : Attribute
{
    public FormerlySerializedAsAttribute(string oldName) { }
}
