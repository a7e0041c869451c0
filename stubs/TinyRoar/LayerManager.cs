// Stand-in for the TinyRoar framework's LayerManager: finds a layer's object among the LayerConfig
// components of the loaded scenes (inactive ones too), fresh on each call.
using UnityEngine;

namespace TinyRoar.Framework
{
	public class LayerManager : Singleton<LayerManager>
	{
		public class LayerEntry
		{
			public GameObject GameObject;
			public LayerConfig LayerConfig;
		}

		/// <summary>
		/// Null when no loaded object is configured as this layer.
		/// </summary>
		public LayerEntry GetLayerEntry(Layer layer)
		{
			foreach (LayerConfig layerConfig in Object.FindObjectsOfType<LayerConfig>(true))
			{
				if (layerConfig.Layer == layer)
				{
					return new LayerEntry { GameObject = layerConfig.gameObject, LayerConfig = layerConfig };
				}
			}

			return null;
		}
	}
}
