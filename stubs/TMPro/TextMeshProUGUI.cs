// Stand-in for TextMeshPro's UI text: it keeps the text it is given; nothing is drawn.
namespace TMPro;

public class TextMeshProUGUI : UnityEngine.Behaviour
{
    public string text = "";
}
