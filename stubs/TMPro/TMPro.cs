// Stand-in for TextMesh Pro (TMPro): UI text components that keep their text.
using UnityEngine.UI;

namespace TMPro
{
	public class TMP_Text : Graphic
	{
		public string text = string.Empty;
	}

	public class TextMeshProUGUI : TMP_Text { }
}
