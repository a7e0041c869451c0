// Stand-in for the TinyRoar framework's LayerConfig: names the UI layer its GameObject is.
using UnityEngine;

namespace TinyRoar.Framework
{
	public class LayerConfig : MonoBehaviour
	{
		public Layer Layer;
	}
}
