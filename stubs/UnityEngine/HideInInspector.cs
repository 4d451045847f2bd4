// Stand-in for Unity (UnityEngine.HideInInspector): an editor attribute; it has no effect here.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }
}
