/*
 * Drives the schedule screen through scripted gestures to check how an existing appointment is
 * edited. ShowScheduler seeds the fake cloud with one 45-minute appointment for Jane with Ana at
 * 10:00 tomorrow, starts the app, backs out to the scheduler and scrolls to that day, and both
 * tests call it first. One test long-presses to open the appointment, moves it and saves. The
 * other taps each status button in turn.
 */
using MelnoTor.Models;

namespace MelnoTor.Tests;

public class EditAppointmentTests : AppTest
{
    /// <summary>
    /// Tomorrow at 10:00, computed once when the class is first used and shared by every test here.
    /// </summary>
    static readonly DateTime Start10 = DateTime.Today.AddDays(1).AddHours(10);

    void ShowScheduler()
    {
        Cloud.Add(new AppointmentDto { StartTime = Start10, EndTime = Start10.AddMinutes(45), ProviderName = "Ana", CustomerName = "Jane" });
        Start();
        Do("back", $"scroll {Start10:yyyy-MM-dd}");
    }

    [Fact]
    public void LongPressOpensTheAppointmentAndUpdateKeepsItsLength()
    {
        ShowScheduler();
        // 12:00 lies outside the 10:00-10:45 booking, so the long press finds no appointment.
        Do($"longpress {Start10:yyyy-MM-dd} 12:00");
        Assert.Contains("ALERT No Appointment exists on this time slot:  [OK]", Screen.ToString());

        Do($"longpress {Start10:yyyy-MM-dd} 10:30");
        Assert.Equal("GET appointments/1", string.Join(" ", Cloud.Requests[^1].Method, Cloud.Requests[^1].Path));
        Assert.Contains("Edit Client's name: Jane (disabled)", Device.Screen());

        // Going offline before UPDATE must fail with the invalid-input alert and keep the edit
        // page open.
        Do("type Appointment time = 14:30", "offline", "tap UPDATE");
        Assert.Contains("ALERT Invalid data input: Check your appointment request and try again [OK]", Screen.ToString());
        Assert.IsType<EditAppointmentPage>(CurrentPage);

        Do("online", "tap UPDATE");

        var put = FakeCloud.Appointment(Cloud.Requests.Single(x => x.Method == "PUT").Body);
        // Moving 10:00 to 14:30 is a 4.5-hour shift, so the PUT must carry 14:30-15:15 and keep
        // the 45-minute length.
        Assert.Equal((Start10.AddHours(4.5), Start10.AddHours(4.5).AddMinutes(45)), (put.StartTime, put.EndTime));
        Assert.Contains("ALERT Appointment updated:  [OK]", Screen.ToString());
        Assert.IsType<SchedulePage>(CurrentPage);
    }

    [Fact]
    public void StatusButtonsSaveTheirStatusAndGoBack()
    {
        ShowScheduler();
        foreach (var (button, status) in new[] { ("CONFIRM", "Confirmed"), ("COMPLETE", "Completed"), ("CANCEL", "Cancelled") })
        {
            // Each pass reopens the same 10:00 appointment, and Last takes this pass's PUT over
            // those sent by earlier passes.
            Do($"longpress {Start10:yyyy-MM-dd} 10:00", $"tap {button}");

            Assert.Equal(status, FakeCloud.Appointment(Cloud.Requests.Last(x => x.Method == "PUT").Body).Status);
            Assert.IsType<SchedulePage>(CurrentPage);
        }
    }
}
