/*
 * Animates a ScrollViewer's vertical offset towards a target that is re-read every frame, and
 * Start chains animation-frame callbacks for as long as Step returns true. The first Step fixes
 * the start time and a duration based on distance. The run ends at full progress, on Stop, on a
 * null target, or when something else moved the offset.
 */
using Avalonia;
using Avalonia.Controls;

namespace MarkView.Avalonia.Rendering;

/// <summary>
/// Scrolls a <see cref="ScrollViewer"/> towards a target vertical offset with
/// easing and a duration that depends on the distance.
/// </summary>
internal sealed class SmoothScroll
{
    public static readonly TimeSpan MinDuration = TimeSpan.FromMilliseconds(150);
    public static readonly TimeSpan MaxDuration = TimeSpan.FromMilliseconds(500);
    /// <summary>
    /// The distance at which DurationFor reaches MaxDuration: (500 / 8)² = 3906.25 pixels.
    /// </summary>
    public static readonly double LongDistance =
        double.Pow(MaxDuration.TotalMilliseconds / 8, 2);

    private readonly ScrollViewer _scrollViewer;
    private readonly Func<double?> _target;
    private double _from;
    private double _lastOffset;
    private TimeSpan? _startTime;

    public bool IsRunning { get; private set; } = true;

    public SmoothScroll(ScrollViewer scrollViewer, Func<double?> target)
    {
        _scrollViewer = scrollViewer;
        _target = target;
        _from = _lastOffset = scrollViewer.Offset.Y;
    }

    public TimeSpan Duration { get; private set; }

    public void Start(TopLevel topLevel)
    {
        void OnFrame(TimeSpan time)
        {
            if (Step(time))
            {
                topLevel.RequestAnimationFrame(OnFrame);
            }
        }

        topLevel.RequestAnimationFrame(OnFrame);
    }

    public void Stop() => IsRunning = false;

    internal bool Step(TimeSpan time)
    {
        if (!IsRunning)
        {
            return false;
        }

        // an offset moved by anything else, such as the user, ends the scroll
        if (double.Abs(_scrollViewer.Offset.Y - _lastOffset) > 0.5)
        {
            Stop();
            return false;
        }

        // Layout is brought up to date before the target is read, so a target computed from
        // element positions sees the current layout.
        _scrollViewer.UpdateLayout();

        if (_target() is not { } to)
        {
            Stop();
            return false;
        }

        if (_startTime is null)
        {
            _startTime = time;

            // a target further away than the longest duration covers is
            // approached from that distance
            if (double.Abs(to - _from) > LongDistance)
            {
                // For example, scrolling from 0 towards 10000 sets _from to 10000 - 3906.25,
                // rounded to 6094. The first frame jumps there, and the rest of the scroll takes
                // 500 ms.
                _from = double.Round(to - double.Sign(to - _from) * LongDistance);
            }
            Duration = DurationFor(double.Abs(to - _from));
        }

        var progress = double.Clamp(
            (time - _startTime.Value) / Duration, 0d, 1d);
        var offset = _from + (to - _from) * Ease(progress);

        _scrollViewer.Offset = new Vector(
            _scrollViewer.Offset.X, double.Max(0, offset));
        // This is read back from the viewer rather than taken from offset, since the viewer may
        // clamp it, and the next step compares against it.
        _lastOffset = _scrollViewer.Offset.Y;

        if (progress >= 1d)
        {
            Stop();
        }

        return IsRunning;
    }

    internal static TimeSpan DurationFor(double distance)
    {
        // For example, 1000 pixels give 8 × √1000 ≈ 253 ms, and distances under about 352 pixels
        // get the 150 ms floor.
        var duration = TimeSpan.FromMilliseconds(8d * double.Sqrt(distance));
        return
            duration < MinDuration ? MinDuration :
            duration > MaxDuration ? MaxDuration :
            duration;
    }

    /// <summary>Decelerates, without a long slow finish.</summary>
    internal static double Ease(double progress) => 1d - double.Pow(1d - progress, 3d);
}
