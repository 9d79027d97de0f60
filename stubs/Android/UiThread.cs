// Stand-in for Android's main looper: a single-threaded loop on the thread that starts the app. It is
// that thread's SynchronizationContext and MAUI dispatcher, so the app's awaits resume on it.
using System.Collections.Concurrent;
using Microsoft.Maui.Dispatching;

namespace AndroidStub;

public sealed class UiThread : SynchronizationContext, IDispatcher, IDispatcherProvider
{
    // MAUI keeps a thread's dispatcher for good, so a thread that starts the app again reuses its loop.
    [ThreadStatic] static UiThread forThisThread;

    readonly BlockingCollection<Action> queue = new();
    readonly Thread thread = Thread.CurrentThread;
    int operations;

    const int QuietMilliseconds = 300;

    public static UiThread Start()
    {
        forThisThread ??= new UiThread();
        while (forThisThread.queue.TryTake(out _)) { }
        forThisThread.operations = 0;
        SetSynchronizationContext(forThisThread);
        DispatcherProvider.SetCurrent(forThisThread);
        return forThisThread;
    }

    public bool IsDispatchRequired => Thread.CurrentThread != thread;

    public bool Dispatch(Action action)
    {
        queue.Add(action);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => queue.Add(action));
        return true;
    }

    public IDispatcherTimer CreateTimer() => throw new NotSupportedException("The device has no dispatcher timers.");

    public IDispatcher GetForCurrentThread() => forThisThread;

    public override void Post(SendOrPostCallback callback, object state) => queue.Add(() => callback(state));

    public override SynchronizationContext CreateCopy() => this;

    // Async void methods count as running work until they end.
    public override void OperationStarted() => Interlocked.Increment(ref operations);

    public override void OperationCompleted() => Interlocked.Decrement(ref operations);

    /// <summary>
    /// Runs posted work until no async void method is running, unless it waits for the user, and
    /// nothing has been posted for the quiet time: the device is then idle.
    /// </summary>
    public void RunUntilIdle(Func<bool> waitingForUser)
    {
        while (true)
        {
            if (queue.TryTake(out var action, QuietMilliseconds))
                action();
            else if (operations <= 0 || waitingForUser())
                return;
        }
    }
}
