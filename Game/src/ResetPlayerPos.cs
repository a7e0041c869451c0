using UnityEngine;

/// <summary>
/// Every frame, pins the Player-tagged object's local position to a fixed vector that is set in
/// Start.
/// </summary>
public class ResetPlayerPos : MonoBehaviour
{
	#region Private Properties...

	private GameObject player;

	private Vector3 playerPosition;

	#endregion

	#region Functions...

	void Start ()
	{
		playerPosition = new Vector3 (0, -2.037477f, -0.4f);
	}

	void Update ()
	{
		// The tag search repeats every frame until a Player exists, and after that the found
		// reference is kept.
		if(!player)
		{
			player = GameObject.FindGameObjectWithTag ("Player");
		}

		if(player)
		{
			player.transform.localPosition = playerPosition;
		}
		
	}
	#endregion
}
