// Stand-in for Unity's SerializeField: marks a private field as saved and copied by Instantiate.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }
}
