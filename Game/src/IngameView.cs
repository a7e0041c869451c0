/*
 * In-game view whose show, hide and refresh callbacks do nothing.
 */
using TinyRoar.Framework;
using UnityEngine;

public class IngameView : View
{ 
    public override void onShow()
    {
        
    }

    public override void onHide()
    {
        
    }

    public override void onRefresh()
    {
        
    }
}
