/*
 * Touch button that runs its stored callback when a touch begins; setting disableTouches skips the
 * base touch update entirely.
 */
using System;
using UnityEngine;

public class Button : TouchLogicV2
{
    public bool disableTouches = false;
    private Action action;

    public override void Update()
    {
        if (!disableTouches)
        {
            base.Update();
        }
    }

    public void Callback(Action action)
    {
        this.action = action;
    }

    public override void OnTouchBegan()
    {
        if (action != null)
            action();
    }
}
