/*
 * A numeric parameter that remembers whether a value has arrived since the last RequestFreshValue
 * call. Update marks it fresh. FreshValueReceived fires only when the flag changes from false to
 * true, so it fires for the first Update after construction or after a request. Later updates with
 * no new request fire nothing.
 */
using RenviRio.Protocol;

namespace TormeVan.Parameters.Common;

public class RefreshableNumericParameter : NumericParameter
{
    public EventHandler<EventArgs> FreshValueReceived;

    private bool _isFresh;

    public RefreshableNumericParameter(NumericParameterDescriptor descriptor) : base(descriptor)
    {
    }

    public bool IsFresh
    {
        get => _isFresh;
        private set
        {
            if (_isFresh == value) return;
            _isFresh = value;
            if (_isFresh)
                FreshValueReceived?.Invoke(this, EventArgs.Empty);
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
