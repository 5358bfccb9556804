// Stand-in for UnityEngine.UI's Image and Text (Unity UI package), written for this project. They keep their sprite and text for the host's screen print; nothing is drawn.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        // A field, so prefab JSON can set it and Instantiate copies it.
        public Sprite sprite;

        // Native size is the sprite's pixel size on screen; with nothing rendered there is no size to apply.
        public void SetNativeSize()
        {
        }
    }

    public class Text : MaskableGraphic
    {
        // A field, so prefab JSON can set it and Instantiate copies it.
        public string text = "";
    }
}
