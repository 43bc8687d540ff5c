// Stand-in for Unity: types that several parts of the stand-in share, declared here and filled in
// by the part that owns them (partial classes in the other folders).
namespace UnityEngine
{
    public partial class Sprite : Object { }
    public partial class Texture : Object { }
    public partial class Texture2D : Texture { }
    public partial class RenderTexture : Texture { }
    public partial class Material : Object { }
    public partial class Mesh : Object { }
    public partial class AudioClip : Object { }
    public partial class Camera : Behaviour { }
    public partial class Collider : Component { }
    public partial class Renderer : Component { }
    public partial class RectTransform : Transform { }
    public partial class Light : Behaviour { }
    public partial class AudioSource : Behaviour { }
}
