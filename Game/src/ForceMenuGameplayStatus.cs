/*
 * Sets the shared gameplay status to Menu each time this object is enabled.
 */
using TinyRoar.Framework;
using UnityEngine;

public class ForceMenuGameplayStatus : MonoBehaviour
{
	void OnEnable()
	{
		Singleton<Events>.Instance.GameplayStatus = GameplayStatus.Menu;
	}
}
