/*
 * Removes its GameObject in Awake unless BuildConfig.IsProdOrDevel is true.
 */
using UnityEngine;

public class DisableIfRelease : MonoBehaviour
{

    void Awake()
    {
        if (!Renrebex.Util.BuildConfig.IsProdOrDevel) DestroyImmediate(gameObject);
    }

}
