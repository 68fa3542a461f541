// Stand-in for the TextMeshPro package's text component, not the package: it holds the text and draws nothing.
namespace TMPro
{
    public class TMP_Text : UnityEngine.Behaviour
    {
        public string text = "";
    }
}
