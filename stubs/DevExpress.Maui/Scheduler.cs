// Stand-in for DevExpress.Maui.Scheduler: day and week views over a data storage, and their
// double-tap and long-press gestures at a time.
using System.Globalization;

namespace DevExpress.Maui.Scheduler;

public readonly record struct TimeSpanRange(TimeSpan Start, TimeSpan End);

public class AppointmentItem
{
    public int Id { get; set; }
    public DateTime Start { get; set; }
    public DateTime End { get; set; }
    public string Subject { get; set; }
    public int LabelId { get; set; }
    public string Location { get; set; }
}

public class SchedulerDataStorage
{
    public IList<AppointmentItem> AppointmentItems { get; } = new List<AppointmentItem>();

    public AppointmentItem CreateAppointmentItem() => new AppointmentItem();
}

public class AppointmentInfo
{
    public AppointmentItem Appointment { get; init; }
}

public class IntervalInfo
{
    public DateTime Start { get; init; }
}

public class SchedulerGestureEventArgs : EventArgs
{
    public AppointmentInfo AppointmentInfo { get; init; }
    public IntervalInfo IntervalInfo { get; init; }
}

public abstract class ViewBase : View
{
    public DateTime Start { get; set; }
    public TimeSpanRange WorkTime { get; set; }
    public double CellMinHeight { get; set; }
    public bool ShowWorkTimeOnly { get; set; }
    public SchedulerDataStorage DataStorage { get; set; }

    public event EventHandler<SchedulerGestureEventArgs> DoubleTap;
    public event EventHandler<SchedulerGestureEventArgs> LongPress;

    public abstract DateTime FirstDay { get; }
    public abstract int DayCount { get; }

    /// <summary>
    /// True when the time lies in a cell the view shows: one of its days and, with
    /// ShowWorkTimeOnly, within the work time.
    /// </summary>
    public bool Shows(DateTime time) =>
        time >= FirstDay && time < FirstDay.AddDays(DayCount)
        && (!ShowWorkTimeOnly || (time.TimeOfDay >= WorkTime.Start && time.TimeOfDay < WorkTime.End));

    public bool DoubleTapAt(DateTime time) => Raise(DoubleTap, time);

    public bool LongPressAt(DateTime time) => Raise(LongPress, time);

    // Cells are an hour long; the appointment is the one that covers the time, if any.
    bool Raise(EventHandler<SchedulerGestureEventArgs> gesture, DateTime time)
    {
        if (!Shows(time))
            return false;
        var item = DataStorage?.AppointmentItems.FirstOrDefault(x => x.Start <= time && time < x.End);
        gesture?.Invoke(this, new SchedulerGestureEventArgs
        {
            AppointmentInfo = item == null ? null : new AppointmentInfo { Appointment = item },
            IntervalInfo = new IntervalInfo { Start = time.Date.AddHours(time.Hour) }
        });
        return true;
    }
}

public class DayView : ViewBase
{
    public override DateTime FirstDay => Start.Date;
    public override int DayCount => 1;
}

public class WeekView : ViewBase
{
    public override DateTime FirstDay =>
        Start.Date.AddDays(-((7 + (int)Start.DayOfWeek - (int)CultureInfo.CurrentCulture.DateTimeFormat.FirstDayOfWeek) % 7));
    public override int DayCount => 7;
}
