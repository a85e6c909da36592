// Stands in for the Android main thread and its looper: one thread that runs queued work in order,
// serves as MAUI's dispatcher (with timers) and as the synchronization context of the code it runs.
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace Host;

public sealed class MainLooper : SynchronizationContext, IDispatcher, IDispatcherProvider
{
    private readonly BlockingCollection<Action> _queue = new();
    private readonly Thread _thread;
    private int _pending;

    public MainLooper()
    {
        _thread = new Thread(Loop) { IsBackground = true, Name = "main" };
        _thread.Start();
    }

    public bool IsMainThread => Thread.CurrentThread == _thread;

    /// <summary>
    /// When the queue last held work or a delayed dispatch was last due.
    /// </summary>
    public DateTime LastBusy { get; private set; } = DateTime.Now;

    public bool IsIdle => _pending == 0 && _queue.Count == 0;

    public bool IsDispatchRequired => !IsMainThread;

    public IDispatcher GetForCurrentThread() => this;

    public bool Dispatch(Action action)
    {
        Interlocked.Increment(ref _pending);
        _queue.Add(() =>
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                // An exception from queued work is only written to the error output, and the loop
                // goes on with the next item, whereas on Android an exception left unhandled on
                // the main thread ends the app.
                Console.Error.WriteLine($"[main] {exception}");
            }
            finally
            {
                Interlocked.Decrement(ref _pending);
                LastBusy = DateTime.Now;
            }
        });
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Interlocked.Increment(ref _pending);
        Task.Delay(delay).ContinueWith(_ =>
        {
            Dispatch(action);
            Interlocked.Decrement(ref _pending);
        });
        return true;
    }

    public IDispatcherTimer CreateTimer() => new LooperTimer(this);

    public override void Post(SendOrPostCallback callback, object? state) => Dispatch(() => callback(state));

    public override void Send(SendOrPostCallback callback, object? state) => Run(() => callback(state)).Wait();

    /// <summary>
    /// Runs the function on the main thread and completes with its task.
    /// </summary>
    public Task<T> Run<T>(Func<Task<T>> function)
    {
        var completion = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        Dispatch(async () =>
        {
            try
            {
                completion.SetResult(await function());
            }
            catch (Exception exception)
            {
                completion.SetException(exception);
            }
        });
        return completion.Task;
    }

    public Task Run(Func<Task> function) => Run(async () => { await function(); return true; });

    public Task Run(Action action) => Run(() => { action(); return Task.CompletedTask; });

    /// <summary>
    /// Waits until the main thread has had nothing to do for the quiet time.
    /// </summary>
    public async Task WaitUntilIdle(TimeSpan quiet, TimeSpan timeout)
    {
        var end = DateTime.Now + timeout;
        while (DateTime.Now < end && !(IsIdle && DateTime.Now - LastBusy >= quiet))
            await Task.Delay(50);
    }

    private void Loop()
    {
        SetSynchronizationContext(this);
        foreach (var action in _queue.GetConsumingEnumerable())
            action();
    }

    private sealed class LooperTimer(MainLooper looper) : IDispatcherTimer
    {
        private int _generation;

        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning { get; private set; }
        public event EventHandler? Tick;

        public void Start()
        {
            IsRunning = true;
            Schedule(++_generation);
        }

        public void Stop()
        {
            IsRunning = false;
            _generation++;
        }

        private void Schedule(int generation) =>
            looper.DispatchDelayed(Interval, () =>
            {
                if (!IsRunning || generation != _generation)
                    return;
                Tick?.Invoke(this, EventArgs.Empty);
                if (IsRepeating)
                    Schedule(generation);
                else
                    IsRunning = false;
            });
    }
}
