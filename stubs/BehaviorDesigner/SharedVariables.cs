// Stand-in for Behavior Designer: shared variables, plain value holders built implicitly from their values.
using System;
using UnityEngine;

namespace BehaviorDesigner.Runtime
{
    public abstract class SharedVariable
    {
        public abstract object GetValue();
        public abstract void SetValue(object value);
    }

    public abstract class SharedVariable<T> : SharedVariable
    {
        public T Value { get; set; }

        public override object GetValue() => Value;
        public override void SetValue(object value) => Value = (T)value;
        public override string ToString() => Value == null ? "(null)" : Value.ToString();
    }

    [Serializable]
    public class SharedFloat : SharedVariable<float>
    {
        public static implicit operator SharedFloat(float value) => new SharedFloat { Value = value };
    }

    [Serializable]
    public class SharedVector2 : SharedVariable<Vector2>
    {
        public static implicit operator SharedVector2(Vector2 value) => new SharedVector2 { Value = value };
    }
}
