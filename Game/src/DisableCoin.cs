/*
 * Spawns a copy of the coin counter icon at this object's position and flies it up to the counter.
 * On arrival it triggers the counter animation, plays a coin sound and credits one coin to both
 * the total and the per-round count. With double coins enabled, a second flight starts 0.2 seconds
 * later, so one pickup credits two coins. Both coroutines run on the GameManager, not on this
 * component.
 */
using System.Collections;
using System.Collections.Generic;
using TinyRoar.Framework;
using UnityEngine;

public class DisableCoin : MonoBehaviour
{
    [SerializeField] private RectTransform targetTransform;

    public void DisableGameobject()
    {
     	GameManager.instance.StartCoroutine(SpawnCoinAndFly());
     	if(GameManager.instance.doubleCoinsEnabled){
     		// The second coin is delayed so the two icons fly one after the other instead of
     		// overlapping.
     		Timer.Instance.Add(0.2f, () =>
		    {
			    GameManager.instance.StartCoroutine(SpawnCoinAndFly());
			    
		    });
     	}
    }

    IEnumerator SpawnCoinAndFly()
    {
	    var go = Instantiate(targetTransform.gameObject, transform.position,
		    transform.rotation, targetTransform.parent);
	    Vector2 screenPoint = RectTransformUtility.WorldToScreenPoint(Camera.main, transform.position);

	    RectTransform  rectTransform = go.GetComponent<RectTransform>();

	    // Start the copy 5 world units above the pickup point.
	    rectTransform.position = transform.position + Vector3.up * 5;

	    // Zero the local z so the copy lies in its parent's plane.
	    Vector3 temp = go.transform.localPosition;
	    temp.z = 0;
	    go.transform.localPosition = temp;

	    Vector2 point;
	    RectTransformUtility.ScreenPointToLocalPointInRectangle(rectTransform.parent as RectTransform,
		    Input.mousePosition, Camera.main, out point);

	    // fly to target
	    while (rectTransform.anchoredPosition.y < targetTransform.anchoredPosition.y)
	    {
		    // Moves at 2000 units per second, about 33 units per frame at 60 fps. The loop tests
		    // only y, so it ends once y reaches the target's y.
		    rectTransform.anchoredPosition = Vector2.MoveTowards(go.transform.localPosition,
			    targetTransform.anchoredPosition, 2000 * Time.deltaTime);
		    yield return new WaitForEndOfFrame();
	    }
	
	    GameObject.Find("Ingame").transform.Find("Container").Find("TopBarBackground").Find("CoinCounter").GetComponent<Animator>().SetTrigger("CoinCounter");
	    
	    if (MonoSingleton<SoundManager>.Instance.AllowSoundeffect)
	    {
		    // Random.Range with int bounds excludes the upper bound, so this picks SfxCoin01 or
		    // SfxCoin02.
		    MonoSingleton<SoundManager>.Instance.PlaySound("SfxCoin0" + Random.Range(1, 3),
			    SoundManager.SoundType.Soundeffect, false, 0, 1, 0);
	    }

	    GameManager.instance.currentCoins++;
	    GameManager.instance.currentCoinsPerRound++;
	    
	    Destroy(go);
	    
	    yield return null;
    }

    /// <summary>
    /// Scales the rect size by lossyScale and centres it on the position. For example, size 100x50
    /// at scale 2 gives 200x100, and position (300,300) gives a rect starting at (200,250).
    /// </summary>
    public static Rect RectTransformToScreenSpace(RectTransform transform)
    {
	    Vector2 size = Vector2.Scale(transform.rect.size, transform.lossyScale);
	    return new Rect((Vector2)transform.position - (size * 0.5f), size);
    }
}
