/*
 * Destroys the GameObject this component sits on when Destroy is called.
 */
using UnityEngine;

public class DestroyCoin : MonoBehaviour
{

	public void Destroy()
	{
	    Destroy(gameObject);
	}
}
