/*
 * Shows one child of backgroundContainer. UpdateBackground caches the children the first time it
 * is called, hides them all, and then activates the requested index.
 */
using UnityEngine;


public class BackgroundSelector : MonoBehaviour
{
    #region Public Properties...

    public GameObject backgroundContainer;
	public GameObject[] backgrounds;
	#endregion

	#region Private Properties...

	private bool isInit;
	#endregion

	#region Functions...

	void Init ()
	{
		backgrounds = new GameObject[backgroundContainer.transform.childCount];

		for (int i = 0; i < backgroundContainer.transform.childCount; i++)
		{
			backgrounds [i] = backgroundContainer.transform.GetChild (i).gameObject;
		}

		isInit = true;
	}

	public void UpdateBackground(int selectedBackground = -1)
	{
		if (!isInit)
			Init ();

		for (int i = 0; i < backgrounds.Length; i++)
		{
			backgrounds[i].SetActive(false);
		}
			
		// A negative index, which is the default, falls back to GameManager.selectedBackground. A
		// value outside the range, for example 7 with 5 children, shows child 0 instead.
		if (selectedBackground < 0)
		{
			selectedBackground = GameManager.instance.selectedBackground;
		}

		if (selectedBackground >= 0 && selectedBackground < backgrounds.Length)
		{
			backgrounds[selectedBackground].SetActive(true);
		}
		else
		{
			backgrounds[0].SetActive(true);
		}
	}
	#endregion
}
