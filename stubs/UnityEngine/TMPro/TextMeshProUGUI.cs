// Stand-in for TextMeshPro's TextMeshProUGUI: the UI label.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
