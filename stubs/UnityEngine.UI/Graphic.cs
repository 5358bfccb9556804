// Stand-in for UnityEngine.UI's Graphic, MaskableGraphic and VertexHelper (Unity UI package), written for this project. Nothing is rendered: a graphic keeps its colour for the host's screen print.
namespace UnityEngine.UI
{
    public class Graphic : EventSystems.UIBehaviour
    {
        // A field, so prefab JSON can set it and Instantiate copies it.
        public Color color = Color.white;

        protected bool useLegacyMeshGeneration { get; set; } = true;

        // Fills the mesh to draw; nothing draws it here, and the plain graphic adds no vertices.
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }

    public class MaskableGraphic : Graphic
    {
    }

    public class VertexHelper
    {
        // Holds no vertices: no graphic adds any, as nothing is rendered.
        public void Clear()
        {
        }
    }
}
