// Stand-in for the phone OS: the UI thread (Android's main looper) with its queue, delays, timers and
// synchronization context, handed to MAUI as its dispatcher.
using Microsoft.Maui.Dispatching;

namespace PhoneOs;

/// <summary>
/// Runs queued work one item at a time on its own thread, in due-time order and, for equal times,
/// in queue order; Invoke and Send block until their work has run, and Settle waits for three quiet
/// 40 ms checks in a row. Unlike Android's main looper, an exception from queued work is handed to
/// the crash callback rather than ending the app.
/// </summary>
sealed class UiThread : IDispatcher, IDispatcherProvider
{
    readonly List<(DateTime Due, long Seq, Action Work)> _queue = new();
    readonly Thread _thread;
    readonly Action<Exception> _onCrash;
    long _seq;
    bool _busy, _stopped;

    public UiThread(Action<Exception> onCrash)
    {
        _onCrash = onCrash;
        _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
        _thread.Start();
    }

    public bool IsDispatchRequired => Thread.CurrentThread != _thread;

    public IDispatcher GetForCurrentThread() => IsDispatchRequired ? null : this;

    public bool Dispatch(Action action) => DispatchDelayed(TimeSpan.Zero, action);

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        lock (_queue)
        {
            if (_stopped) return false;
            var item = (DateTime.UtcNow + delay, _seq++, action);
            int i = _queue.FindIndex(q => q.Due > item.Item1);
            _queue.Insert(i < 0 ? _queue.Count : i, item);
            Monitor.PulseAll(_queue);
        }
        return true;
    }

    public IDispatcherTimer CreateTimer() => new Timer(this);

    /// <summary>Runs the action on the UI thread and waits for it; its exception is thrown here.</summary>
    public T Invoke<T>(Func<T> func)
    {
        if (!IsDispatchRequired) return func();
        var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        Dispatch(() => { try { done.SetResult(func()); } catch (Exception e) { done.SetException(e); } });
        return done.Task.GetAwaiter().GetResult();
    }

    /// <summary>Waits until the queue has had nothing due for a short while (or the limit passes).</summary>
    public void Settle(TimeSpan limit)
    {
        var end = DateTime.UtcNow + limit;
        for (int quiet = 0; quiet < 3 && DateTime.UtcNow < end;)
        {
            Thread.Sleep(40);
            lock (_queue) quiet = _busy || (_queue.Count > 0 && _queue[0].Due <= DateTime.UtcNow) ? 0 : quiet + 1;
        }
    }

    public void Stop()
    {
        lock (_queue) { _stopped = true; Monitor.PulseAll(_queue); }
    }

    void Loop()
    {
        SynchronizationContext.SetSynchronizationContext(new MainContext(this));
        while (true)
        {
            Action work;
            lock (_queue)
            {
                _busy = false;
                while (!_stopped && (_queue.Count == 0 || _queue[0].Due > DateTime.UtcNow))
                    Monitor.Wait(_queue, _queue.Count == 0 ? Timeout.InfiniteTimeSpan : (_queue[0].Due - DateTime.UtcNow) + TimeSpan.FromMilliseconds(1));
                if (_stopped) return;
                work = _queue[0].Work;
                _queue.RemoveAt(0);
                _busy = true;
            }
            try { work(); }
            catch (Exception e) { _onCrash(e); }
        }
    }

    sealed class MainContext(UiThread ui) : SynchronizationContext
    {
        public override void Post(SendOrPostCallback d, object state) => ui.Dispatch(() => d(state));
        public override void Send(SendOrPostCallback d, object state) => ui.Invoke(() => { d(state); return 0; });
        public override SynchronizationContext CreateCopy() => this;
    }

    sealed class Timer(UiThread ui) : IDispatcherTimer
    {
        long _run;
        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning { get; private set; }
        public event EventHandler Tick;

        public void Start()
        {
            if (IsRunning) return;
            IsRunning = true;
            Schedule(++_run);
        }

        public void Stop()
        {
            IsRunning = false;
            _run++;
        }

        void Schedule(long run) => ui.DispatchDelayed(Interval, () =>
        {
            if (run != _run) return;
            if (!IsRepeating) IsRunning = false;
            Tick?.Invoke(this, EventArgs.Empty);
            if (IsRepeating && run == _run) Schedule(run);
        });
    }
}
