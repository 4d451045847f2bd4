/*
 * A dialog base whose completion event RaiseComplete fires only when a handler is subscribed.
 */
using System;
using UnityEngine;

public class TransitionDialog
{
    public event Action OnComplete;

    public void RaiseComplete()
    {
        if (OnComplete != null)
            OnComplete();
    }
}

public class TouchToBeginTransitionDialog : TransitionDialog
{
    
}
