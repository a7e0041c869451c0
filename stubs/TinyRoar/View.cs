// Stand-in for the TinyRoar framework's View: the hooks a layer's view gets from the UIManager.
using UnityEngine;

namespace TinyRoar.Framework
{
	public abstract class View : MonoBehaviour
	{
		public abstract void onShow();

		public abstract void onHide();

		public abstract void onRefresh();
	}
}
