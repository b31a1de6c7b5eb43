/*
 * Buffers appended text under a lock, while a UI-thread DispatcherTimer hands snapshots of the
 * whole buffer to the viewer through ApplyStreamingUpdate. Append marks the buffer dirty and
 * requests the timer once per idle period. On each tick the snapshot is pushed, or the timer stops
 * if nothing changed. Complete sets _completed and runs one final apply with complete=true, which
 * finishes the session and resolves the completion task. A failure while applying faults that
 * task, detaches the session from the viewer and rethrows.
 */
using System.Text;
using Avalonia.Threading;

namespace MarkView.Avalonia;

/// <summary>Accumulates text and periodically renders it as ordinary Markdown source.</summary>
public sealed class MarkdownStreamingSession : IDisposable
{
    private readonly MarkdownViewer _viewer;
    /// <summary>
    /// Guards _text and the flags below; the viewer call and the Updated event run outside it.
    /// </summary>
    private readonly Lock _gate = new();
    private readonly StringBuilder _text;
    private readonly TimeSpan _updateInterval;
    private DispatcherTimer? _timer;
    /// <summary>
    /// _dirty means the text changed since the last snapshot, _completed means no more appends,
    /// _finished means no more applies or timer starts, and _timerRequested means a timer start is
    /// already pending or running.
    /// </summary>
    private bool _dirty;
    private bool _completed;
    private bool _finished;
    private bool _timerRequested;
    /// <summary>
    /// Continuations run asynchronously, so code awaiting CompleteAsync does not resume inline
    /// inside ApplyPendingUpdate.
    /// </summary>
    private readonly TaskCompletionSource _completion = new(TaskCreationOptions.RunContinuationsAsynchronously);

    internal MarkdownStreamingSession(MarkdownViewer viewer, string initialText, TimeSpan updateInterval)
    {
        _viewer = viewer;
        _updateInterval = updateInterval;
        _text = new(initialText);
    }

    /// <summary>Gets whether the stream has completed, including normal disposal of the session.</summary>
    public bool IsCompleted
    {
        get { using (_gate.EnterScope()) { return _completed; } }
    }

    /// <summary>Occurs after each applied update on the UI thread.</summary>
    public event EventHandler? Updated;

    /// <summary>Appends text to the stream.</summary>
    public void Append(string text)
    {
        ArgumentNullException.ThrowIfNull(text);
        Append(text.AsSpan());
    }

    /// <summary>Appends text to the stream.</summary>
    public void Append(ReadOnlySpan<char> text)
    {
        using (_gate.EnterScope())
        {
            if (_completed)
            {
                throw new InvalidOperationException("The streaming session is completed.");
            }

            if (text.IsEmpty)
            {
                return;
            }

            _text.Append(text);
            _dirty = true;
            // Only the first append after the timer goes idle schedules StartTimer; later appends
            // just leave _dirty for the next tick.
            if (!_timerRequested)
            {
                _timerRequested = true;
            }
            else
            {
                return;
            }
        }

        if (Dispatcher.UIThread.CheckAccess())
        {
            StartTimer();
        }
        else
        {
            // The DispatcherTimer must be handled on the UI thread, so callers on other threads
            // queue StartTimer there.
            Dispatcher.UIThread.Post(StartTimer, DispatcherPriority.Render);
        }
    }

    /// <summary>
    /// Marks the stream complete and applies the final update on the UI thread, queuing it when called
    /// from another thread.
    /// </summary>
    public void Complete()
    {
        using (_gate.EnterScope())
        {
            if (_completed)
            {
                return;
            }

            // This is set before the final apply so that the apply runs even when nothing is
            // dirty, and any later Append throws.
            _completed = true;
        }

        if (Dispatcher.UIThread.CheckAccess())
        {
            ApplyPendingUpdate();
        }
        else
        {
            Dispatcher.UIThread.Post(ApplyPendingUpdate, DispatcherPriority.Render);
        }
    }

    /// <summary>Completes the stream and returns a task that succeeds after the final update is applied.</summary>
    public Task CompleteAsync()
    {
        // If an immediate final apply throws, the error is already on the task, so it is swallowed
        // and the faulted task is returned; other exceptions propagate.
        try
        {
            Complete();
        }
        catch (Exception) when (_completion.Task.IsFaulted)
        {
        }

        return _completion.Task;
    }

    /// <summary>Completes the stream.</summary>
    public void Dispose() => Complete();

    internal void ApplyPendingUpdate()
    {
        string text;
        bool complete;
        using (_gate.EnterScope())
        {
            if (_finished)
            {
                return;
            }

            // With nothing new, the timer idles and clears _timerRequested so the next Append
            // restarts it; a completed session still applies once to deliver complete=true.
            if (!_dirty && !_completed)
            {
                _timer?.Stop();
                _timerRequested = false;
                return;
            }

            text = _text.ToString();
            _dirty = false;
            complete = _completed;
        }

        try
        {
            _viewer.ApplyStreamingUpdate(text, complete);
            Updated?.Invoke(this, EventArgs.Empty);
        }
        catch (Exception exception)
        {
            // The error is recorded on the task and the session is ended before rethrowing to the
            // caller or the dispatcher.
            _completion.TrySetException(exception);
            Finish();
            _viewer.EndStreamingSession(this);
            throw;
        }

        if (complete)
        {
            Finish();
            _completion.TrySetResult();
        }
    }

    /// <summary>
    /// Ends the session without a final apply, yet still resolves the completion task successfully.
    /// </summary>
    internal void Abandon()
    {
        Finish();
        _completion.TrySetResult();
    }

    /// <summary>
    /// Edits the buffer in place; start and length must lie within it, or StringBuilder throws.
    /// </summary>
    internal void PatchText(int start, int length, string replacement)
    {
        using (_gate.EnterScope())
        {
            _text.Remove(start, length).Insert(start, replacement);
        }
    }

    internal bool IsTimerRunning => _timer?.IsEnabled == true;

    private void StartTimer()
    {
        if (_finished)
        {
            return;
        }

        if (_timer is null)
        {
            // The timer is created lazily on the UI thread, so appended text first renders one
            // interval after it starts.
            _timer = new(DispatcherPriority.Render) { Interval = _updateInterval };

            _timer.Tick += (_, _) => ApplyPendingUpdate();
        }

        _timer.Start();
    }

    /// <summary>
    /// Setting both flags makes later Append calls throw and makes later ticks or queued starts do
    /// nothing.
    /// </summary>
    private void Finish()
    {
        _timer?.Stop();
        _timer = null;
        using (_gate.EnterScope())
        {
            _completed = _finished = true;
        }
    }
}
