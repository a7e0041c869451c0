using UnityEngine;

// Plays the Ribbon Animation when the last HighScore is reached...
public class RibbonAnimate : MonoBehaviour
{
	#region Public Properties...

	public Animator anim;
	/// <summary>
	/// This flag is shared by all instances. Once cleared, the ribbon stays off until it is set
	/// true again.
	/// </summary>
	public static bool animate = true;

	#endregion

	#region Functions...

	void Start()
	{
		anim = GetComponent<Animator>();
	}

	void Update()
	{
		if(GameManager.instance == null)
		{
			return;
		}

		if(!animate)
		{
			return;
		}

		// If we don't have a LastHighScore  yet...
		if (GameManager.instance.LastHighScore == 0)
		{
			return;
		}

		// If the Player doesn't have a score...
		if(GameManager.instance.currentScore == 0)
		{
			return;
		}

		// Only play the Animation if this is the Firstime the HighScore is skipped...
		if (GameManager.instance.currentScore >= GameManager.instance.LastHighScore && GameManager.instance.cakePiecesSpawner.spawnedCounter > 1)
		{
			anim.SetTrigger("Ribbon");
			animate = false;
		}
	}
	#endregion
}
