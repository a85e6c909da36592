// Stands in for DebounceThrottle.ThrottleDispatcher (package DebounceThrottle). Per instance, the
// first call runs at once and opens an interval; calls made inside the interval are held, and only
// the last of them runs when the interval ends (on the synchronization context it was called on, if
// any), which opens the next interval.
namespace DebounceThrottle;

public class ThrottleDispatcher
{
    private readonly TimeSpan _interval;
    private readonly object _gate = new();
    private bool _isIntervalOpen;
    private Action _heldAction;
    private SynchronizationContext _heldContext;

    public ThrottleDispatcher(TimeSpan interval)
    {
        _interval = interval;
    }

    public void Throttle(Action action)
    {
        lock (_gate)
        {
            if (_isIntervalOpen)
            {
                _heldAction = action;
                _heldContext = SynchronizationContext.Current;
                return;
            }

            _isIntervalOpen = true;
        }

        RunAndOpenInterval(action);
    }

    private void RunAndOpenInterval(Action action)
    {
        var intervalEnd = Task.Delay(_interval);

        try
        {
            action();
        }
        finally
        {
            _ = CloseIntervalAsync(intervalEnd);
        }
    }

    private async Task CloseIntervalAsync(Task intervalEnd)
    {
        await intervalEnd.ConfigureAwait(false);

        Action heldAction;
        SynchronizationContext heldContext;

        lock (_gate)
        {
            heldAction = _heldAction;
            heldContext = _heldContext;
            _heldAction = null;
            _heldContext = null;

            if (heldAction is null)
            {
                _isIntervalOpen = false;
                return;
            }
        }

        if (heldContext is null)
            RunAndOpenInterval(heldAction);
        else
            heldContext.Post(_ => RunAndOpenInterval(heldAction), null);
    }
}
