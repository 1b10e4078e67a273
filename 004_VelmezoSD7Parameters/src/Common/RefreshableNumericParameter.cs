/*
 * Tracks whether a numeric parameter's value is fresh: RequestFreshValue clears the flag, and the
 * next Update sets it and raises FreshValueReceived, including the first Update after
 * construction.
 */
using System;
using RenviRio.Protocol;

namespace Velmezo.SD7.Parameters.Common;

public class RefreshableNumericParameter(NumericParameterDescriptor descriptor) : NumericParameter(descriptor)
{
    private bool _isFresh;

    public EventHandler<EventArgs>? FreshValueReceived;

    public bool IsFresh
    {
        get => _isFresh;
        private set
        {
            // Further Updates while still fresh raise no event, because only a change from false
            // to true fires it.
            if (_isFresh == value) return;
            _isFresh = value;
            if (_isFresh) FreshValueReceived?.Invoke(this, EventArgs.Empty);
        }
    }

    public override void Update(byte[] bytes)
    {
        base.Update(bytes);
        IsFresh = true;
    }

    public void RequestFreshValue()
    {
        IsFresh = false;
    }
}
