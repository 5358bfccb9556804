// Stand-in for UnityEngine.EventSystems.UIBehaviour (Unity UI package): the base of every UI component, written for this project. No event system runs; taps come from the host.
namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
    }
}
