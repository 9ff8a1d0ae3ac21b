// Stand-in for the inspector add-on (Sirenix.OdinInspector, Sirenix.Serialization): its attributes
// carry no behaviour here, and SerializedMonoBehaviour is a plain MonoBehaviour whose
// [OdinSerialize] fields are copied like serialized ones.
using System;
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public enum ButtonSizes { Small }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class TabGroupAttribute : Attribute { public TabGroupAttribute(string group) { } }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class ReadOnlyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class ShowInInspectorAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.All)]
    public sealed class ShowIfAttribute : Attribute { public ShowIfAttribute(string condition, object value) { } }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ButtonAttribute : Attribute
    {
        public ButtonAttribute() { }
        public ButtonAttribute(ButtonSizes size) { }
    }

    public class SerializedMonoBehaviour : MonoBehaviour { }
}

namespace Sirenix.Serialization
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class OdinSerializeAttribute : Attribute { }
}
