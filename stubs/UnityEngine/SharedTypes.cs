/*
 * Stand-ins for engine types that several parts of the UnityEngine stand-in use. Only their place
 * in the type tree is declared here; their members are in the files of the part that owns them
 * (rendering, audio, UI).
 */
namespace UnityEngine
{
    public partial class Texture : Object { }
    public partial class Texture2D : Texture { }
    public partial class Sprite : Object { }
    public partial class Material : Object { }
    public partial class Shader : Object { }
    public partial class Font : Object { }
    public partial class TextAsset : Object { }
    public partial class AudioClip : Object { }
    public partial class Mesh : Object { }
    public partial class Camera : Behaviour { }
    public partial class Renderer : Component { }
    public partial class SpriteRenderer : Renderer { }
    public partial struct Rect { }
    public partial struct Vector4 { }
    public partial struct Color32 { }
    public partial struct Bounds { }
}
