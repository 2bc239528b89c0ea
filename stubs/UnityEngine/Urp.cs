// Stand-in for the Universal Render Pipeline and 2D sprite shape types the scripts use (UnityEngine.Rendering,
// UnityEngine.Rendering.Universal, UnityEngine.Experimental.Rendering.Universal, UnityEngine.U2D), written for
// this project. Nothing is drawn: each keeps what is set.
namespace UnityEngine.Rendering
{
    public class Volume : MonoBehaviour
    {
        public float weight = 1f;
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class UniversalAdditionalCameraData : MonoBehaviour
    {
        // The index last given to SetRenderer (-1: the pipeline's default renderer).
        public int rendererIndex { get; private set; } = -1;

        public void SetRenderer(int index) => rendererIndex = index;
    }
}

namespace UnityEngine.Experimental.Rendering.Universal
{
    public class Light2D : MonoBehaviour
    {
        public float intensity { get; set; } = 1f;
        public Color color { get; set; } = new Color(1, 1, 1, 1);
    }
}

namespace UnityEngine.U2D
{
    public class SpriteShapeRenderer : Renderer
    {
        public SpriteShapeRenderer() { sharedMaterial = new Material(Shader.Find("Sprites/Default")); }
    }
}
