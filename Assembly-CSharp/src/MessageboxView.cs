/*
 * An overlay that raises OnConfirm or OnCancel on request; with no subscribers, either call does
 * nothing.
 */
using UnityEngine;
using System;

public class MessageboxView : OverlayItem
{
    public event Action OnConfirm;
    public event Action OnCancel;

    public void RaiseConfirmEvent()
    {
        OnConfirm?.Invoke();
    }

    public void RaiseCancelEvent()
    {
        OnCancel?.Invoke();
    }
}
