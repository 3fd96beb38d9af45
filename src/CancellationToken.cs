/*
 * Records cancellation and runs the supplied callback at most once, no matter how often Cancel is
 * called.
 */
using System;

public class CancellationToken
{
    private Action onCancel;

    public CancellationToken(Action onCancel)
    {
        this.onCancel = onCancel;
    }

    public bool IsCanceled { get; private set; }

    public void Cancel()
    {
        IsCanceled = true;
        if (this.onCancel != null)
        {
            this.onCancel();
            this.onCancel = null;
        }
    }
}
