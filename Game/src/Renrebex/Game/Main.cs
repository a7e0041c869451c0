/*
 * Creates the shared native interface on wake, parents it under this object and marks this object
 * to survive scene loads.
 */
using Renrebex.Sdk;
using TinyRoar.Framework;
using UnityEngine;

namespace Renrebex.Game
{
	public class Main : MonoBehaviour
	{
		public static NativeInterface NativeInterface { get; private set; }
		
		void Awake()
		{
			DebugPrint.Print("MainController Awake");
			
			NativeInterface = NativeInterface.Create();
			NativeInterface.transform.parent = transform;
			//DontDestroy
			DontDestroyOnLoad(this);
		}
	}
}
