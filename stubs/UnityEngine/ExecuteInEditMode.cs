// Stand-in for Unity (UnityEngine.ExecuteInEditMode): an editor attribute; it has no effect here.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute
    {
    }
}
