/*
 * Checks that an appointment is created from a double tap on the schedule. OpenForm starts the
 * app, leaves the first page, fills App.TechNames and App.ProductNames by hand so the form has
 * choices, then double-taps tomorrow at 10:25. The tests fill the form, submit it offline and then
 * online, and inspect the POST body and the refreshed schedule. Another test checks that
 * submitting with a required field left empty sends nothing, and a third checks that a double tap
 * is refused while the lists are empty or when the slot is too soon.
 */
namespace MelnoTor.Tests;

public class NewAppointmentTests : AppTest
{
    static readonly string Tomorrow = $"{DateTime.Today.AddDays(1):yyyy-MM-dd}";

    void OpenForm()
    {
        Start();
        Do("back");
        // A technician entry is a name and an id joined by a bar, and the POST below expects
        // ProviderName Ana and ProviderId 7.
        App.TechNames.Add("Ana|7");
        // Service entries keep their leading dot and trailing space, so the two picked services
        // join into ".  Gel .  Spa ".
        App.ProductNames.AddRange(["--  NO SERVICE  --", ".  Gel ", ".  Spa "]);
        Do($"scroll {Tomorrow}", $"doubletap {Tomorrow} 10:25");
    }

    [Fact]
    public void SubmitPostsTheFormAndTheNewAppointmentShows()
    {
        OpenForm();
        Assert.IsType<NewAppointmentPage>(CurrentPage);
        // A double tap at 10:25 opens the form with the time 10:00.
        Assert.Contains($"Edit Appointment date: {Tomorrow}\nEdit Appointment time: 10:00", Screen.ToString());

        Do("type Client's phone = 5550000", "type Client's name = Mia", "pick Select technician = Ana|7",
            "pick Select service = .  Gel", "pick Select service (optional) = .  Spa", "pick Service time = 90'",
            "type Notes = Allergic to latex", "offline", "tap SUBMIT");
        Assert.Contains("ALERT Invalid data input: Check your appointment request and try again [OK]", Screen.ToString());
        Assert.IsType<NewAppointmentPage>(CurrentPage);

        Do("online", "tap SUBMIT");

        var posted = FakeCloud.Appointment(Cloud.Requests.Single(x => x.Method == "POST").Body);
        // A 90-minute service from 10:00 gives an end of 11:30, which is 11.5 hours after
        // midnight.
        Assert.Equal(DateTime.Today.AddDays(1).AddHours(10), posted.StartTime);
        Assert.Equal(DateTime.Today.AddDays(1).AddHours(11.5), posted.EndTime);
        Assert.Equal(("5550000", "Mia", "Ana", 7, ".  Gel .  Spa ", "Allergic to latex"),
            (posted.CustomerPhone, posted.CustomerName, posted.ProviderName, posted.ProviderId, posted.ServiceName, posted.Notes));
        Assert.Contains("ALERT Appointment added:  [OK]", Screen.ToString());
        Assert.IsType<SchedulePage>(CurrentPage);
        // Label 3 is the one the scheduler tests expect for a New appointment.
        Assert.Contains($"{Tomorrow} 10:00-11:30 ANA | Mia / .  Gel .  Spa (label 3)", Device.Screen());
    }

    [Fact]
    public void SubmitWithARequiredFieldEmptySendsNothing()
    {
        OpenForm();
        // The client's name is never typed, so the submit must be rejected before any POST.
        Do("type Client's phone = 5550000", "pick Select technician = Ana|7", "pick Select service = .  Gel",
            "pick Service time = 30'", "tap SUBMIT");

        Assert.Contains("ALERT Invalid data input: Check your appointment request and try again [OK]", Screen.ToString());
        Assert.DoesNotContain(Cloud.Requests, x => x.Method == "POST");
        Assert.IsType<NewAppointmentPage>(CurrentPage);
    }

    [Fact]
    public void DoubleTapWaitsForTheListsAndRefusesASlotLessThanTwoHoursAhead()
    {
        Start();
        // Both lists are still empty at this point, so the double tap only gets the loading alert.
        Do("back", $"scroll {Tomorrow}", $"doubletap {Tomorrow} 10:00");
        Assert.Contains("ALERT Data still loading...", Screen.ToString());

        App.TechNames.Add("Ana|7");
        App.ProductNames.Add(".  Gel ");
        // The current minute in day view is less than two hours ahead, so the slot is refused and
        // the scheduler stays.
        Do("tap Day View", $"doubletap {DateTime.Now:yyyy-MM-dd HH:mm}");
        Assert.Contains("ALERT Too Short Appointment: Must be more than 2 hours [OK]", Screen.ToString());
        Assert.IsType<SchedulePage>(CurrentPage);
    }
}
