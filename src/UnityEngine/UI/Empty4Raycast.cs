/*
 * UI graphic that clears its mesh so it draws nothing, yet as a Graphic can still be a raycast
 * target.
 */
namespace UnityEngine.UI{
    [RequireComponent(typeof(CanvasRenderer))]
    public class Empty4Raycast : MaskableGraphic{
        protected Empty4Raycast(){
            useLegacyMeshGeneration = false;
        }
		
        protected override void OnPopulateMesh(VertexHelper toFill) {
            toFill.Clear();
        }
    }
}
