// Stand-in for Unity's UI (UnityEngine.UI): the label and button the menu switches; nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        public string text { get; set; } = "";
    }

    public class Button : MonoBehaviour
    {
    }
}
