// Stand-in for Unity (UnityEngine.MeshRenderer): a Renderer (data only).
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
