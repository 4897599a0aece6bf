/*
 * Callbacks posted from any thread wait in a thread-safe queue until ExecutePendingContinuations
 * runs them on its own calling thread; Activate fires Activated once.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;

/// <summary>
/// Simple SynchronizationContext that executes the actions on the main thread.
/// </summary>
public class UnitySynchronizationContext : SynchronizationContext
{
    public string Name { get; }
    public event EventHandler Activated;

    readonly BlockingCollection<KeyValuePair<SendOrPostCallback, object>> queue =
        new BlockingCollection<KeyValuePair<SendOrPostCallback, object>>();

    public UnitySynchronizationContext(string name)
    {
        Name = name;
    }

    public void Activate()
    {
        // Clearing the event after invoking it runs each handler at most once; handlers added
        // later wait for the next Activate.
        Activated?.Invoke(this, EventArgs.Empty);
        Activated = null;
    }

    // Called from background thread. Delegate is executed in Unity main thread.
    public override void Post(SendOrPostCallback d, object state)
    {
        queue.Add(new KeyValuePair<SendOrPostCallback, object>(d, state));
    }

    public void ExecutePendingContinuations()
    {
        KeyValuePair<SendOrPostCallback, object> work;
        // Drains the queue until it is empty, including work posted meanwhile; an exception stops
        // the loop and leaves the rest queued.
        while (queue.TryTake(out work))
        {
            work.Key(work.Value);
        }
    }
}
