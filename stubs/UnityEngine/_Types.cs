// Stand-in for the UnityEngine types that the mod uses: their declarations and base types.
// Members live in the partial files beside this one.
namespace UnityEngine
{
    public partial class Object : Il2CppInterop.Runtime.InteropTypes.Il2CppObjectBase { }
    public partial class GameObject : Object { }
    public partial class Component : Object { }
    public partial class Transform : Component { }
    public partial class RectTransform : Transform { }
    public partial class Behaviour : Component { }
    public partial class MonoBehaviour : Behaviour { }
    public partial class ScriptableObject : Object { }
    public partial class Collider : Component { }
    public partial class BoxCollider : Collider { }
    public partial class Rigidbody : Component { }
    public partial class Canvas : Behaviour { }
    public partial class CanvasGroup : Behaviour { }
    public partial class Sprite : Object { }
    public partial class Texture2D : Object { }
    public partial class Material : Object { }
    public partial class RectOffset { }
    public static partial class Resources { }
    public static partial class Physics { }
    public static partial class Time { }
    public static partial class Mathf { }
    public partial struct Color { }
    public partial struct Rect { }
    public partial struct Pose { }
    public partial struct RaycastHit { }
    public partial struct Bounds { }
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
    /// <summary>
    /// Only RGBA32 is declared in this stub, unlike Unity's enum, which has many formats; the value
    /// 4 is the one Unity gives RGBA32.
    /// </summary>
    public enum TextureFormat { RGBA32 = 4 }
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
}
