// Stand-in for the TinyRoar framework's UIManager: shows or hides a layer's GameObject, at once or
// after a delay, and calls the layer's View hooks.
using UnityEngine;

namespace TinyRoar.Framework
{
	public class UIManager : MonoSingleton<UIManager>
	{
		/// <summary>
		/// A delay of 0 or less switches at once; otherwise the Timer switches after delay seconds.
		/// </summary>
		public void Switch(Layer layer, UIAction action = UIAction.Show, float delay = 0)
		{
			if (delay <= 0)
			{
				SwitchNow(layer, action);
				return;
			}

			Timer.Instance.Add(delay, () => SwitchNow(layer, action));
		}

		private void SwitchNow(Layer layer, UIAction action)
		{
			LayerManager.LayerEntry layerEntry = LayerManager.Instance.GetLayerEntry(layer);
			if (layerEntry == null)
			{
				DebugPrint.Print("UIManager: no layer " + layer);
				return;
			}

			bool show = action == UIAction.Show;
			layerEntry.GameObject.SetActive(show);

			View view = layerEntry.GameObject.GetComponent<View>();
			if (view)
			{
				if (show)
				{
					view.onShow();
				}
				else
				{
					view.onHide();
				}
			}
		}
	}
}
