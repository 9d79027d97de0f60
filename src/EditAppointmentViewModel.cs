/*
 * A view model for editing one appointment. It keeps the appointment and its original length,
 * builds DevExpress editors from it, and sends changes through the cloud service. OnAppearing
 * creates the date and time editors, so it must run before SubmitAsync reads them. Submitting
 * moves the start to the picked date and time and keeps the length. Confirm, Complete and Cancel
 * only set the status text and send it. After a successful update the view goes back, and a
 * failure shows an alert instead.
 */
using DevExpress.Maui.Controls;
using DevExpress.Maui.Editors;
using MelnoTor.Models;

namespace MelnoTor;

public class EditAppointmentViewModel: BaseViewModel
{
    public AppointmentDto appointment;
    public TimeSpan duration;

    public EditAppointmentViewModel(AppointmentDto appointmentDto)
    {
        appointment = appointmentDto;
        // The length is taken once, so moving the start keeps it: 10:00 to 11:30 gives 1:30.
        duration = appointment.EndTime - appointment.StartTime;
        myStackLayout = new StackLayout();
        myStackLayout.Padding = 5;

        // The commands call the same methods that the page's click handlers call.
        SubmitCmd = new Command(async () => await SubmitAsync());
        ConfirmCmd = new Command(async () => await ConfirmAsync());
        CompleteCmd = new Command(async () => await CompleteAsync());
        CancelCmd = new Command(async () => await CancelAsync());
    }
    
    public async Task SubmitAsync()
    {
        IsBusy = true;
        // Submit new date and time to the cloud platform
        bool successful = await SubmitAppointmentAsync();

        if (successful)
        {
            // Let the user know everything was ok.
            IsBusy = false;
            // ShowAlert is not awaited, so navigation starts while the alert is still showing.
            alertService.ShowAlert("Appointment updated", "", "OK");
            await navigationService.GoBackAsync();
        }
        else
        {
            IsBusy = false;
            alertService.ShowAlert("Invalid data input", "Check your appointment request and try again", "OK");
        }
        // IsBusy is already cleared in both branches; this repeats it after either one.
        IsBusy = false;
    }

    internal async Task CancelAsync()
    {
        // The status changes on the shared appointment object before the call, so it keeps
        // "Cancelled" even when the update throws and the alert is shown.
        appointment.Status = "Cancelled";
        try
        {
            await cloudService.UpdateAppointmentAsync(appointment);
            await navigationService.GoBackAsync();
        }
        catch (Exception e)
        {
            alertService.ShowAlert("Error", e.Message, "OK");
        }
    }

    internal async Task CompleteAsync()
    {
        // This is the same flow as CancelAsync, but with the status "Completed".
        appointment.Status = "Completed";
        try
        {
            await cloudService.UpdateAppointmentAsync(appointment);
            await navigationService.GoBackAsync();
        }
        catch (Exception e)
        {
            alertService.ShowAlert("Error", e.Message, "OK");
        }
    }

    internal async Task ConfirmAsync()
    {
        // This is the same flow as CancelAsync, but with the status "Confirmed".
        appointment.Status = "Confirmed";
        try
        {
            await cloudService.UpdateAppointmentAsync(appointment);
            await navigationService.GoBackAsync();
        }
        catch (Exception e)
        {
            alertService.ShowAlert("Error", e.Message, "OK");
        }
    }

    #region Layout definitions

    /// <summary>
    /// The constructor creates myStackLayout; the other layouts and editors are created only in
    /// OnAppearing.
    /// </summary>
    public StackLayout? myStackLayout { get; set; }
    public StackLayout? myButtonStackLayout { get; set; }
    public DateEdit? dateEdit { get; set; }
    public TimeEdit? timeEdit { get; set; }
    public TextEdit? phoneTextEdit { get; set; }
    public TextEdit? nameTextEdit { get; set; }
    public TextEdit? providerTextEdit { get; set; }
    public TextEdit? productTextEdit { get; set; }
    public TextEdit? durationTextEdit { get; set; }
    public MultilineEdit? notesMultilineEdit { get; set; }
    public SimpleButton submitSimpleButton { get; set; }

    #endregion

    #region Commands definition

    public Command SubmitCmd { get; set; }
    public Command ConfirmCmd { get; set; }
    public Command CompleteCmd { get; set; }
    public Command CancelCmd { get; set; }
    
    /// <summary>
    /// Replaces the editors with a new set each time it runs, so the layout stays one set if the
    /// page appears again.
    /// </summary>
    public void OnAppearing()
    {
        myStackLayout.Children.Clear();
        dateEdit = new() {
            Date = appointment.StartTime,
            LabelText = "Appointment date",
            TextFontSize = 20,
            TextHorizontalAlignment = TextAlignment.Start,
            IsDateIconVisible = true,
            DisplayFormat = "d",
            PlaceholderText = "Please select date"
        };
        myStackLayout.Children.Add(dateEdit);
        
        timeEdit = new() {
            Time = appointment.StartTime,
            LabelText = "Appointment time",
            TextFontSize = 20,
            TextHorizontalAlignment = TextAlignment.Start,
            IsTimeIconVisible = true,
            PlaceholderText = "Please select time"
        };
        myStackLayout.Children.Add(timeEdit);

        // The phone, name, tech, service and notes editors are disabled, so only the date and time
        // can be changed.
        phoneTextEdit = new()
            { IsEnabled = false, Text = appointment.CustomerPhone, LabelText = "Client's phone",  TextFontSize = 20, Mask =  "(000) 000-0000", Keyboard = Microsoft.Maui.Keyboard.Telephone };
        myStackLayout.Children.Add(phoneTextEdit);
        
        nameTextEdit = new()
            { IsEnabled = false, Text = appointment.CustomerName, LabelText = "Client's name",  TextFontSize = 20, Keyboard = Microsoft.Maui.Keyboard.Text};
        myStackLayout.Children.Add(nameTextEdit);
        
        providerTextEdit = new()
            { IsEnabled = false, Text = appointment.ProviderName, LabelText = "Tech's name",  TextFontSize = 20, Keyboard = Microsoft.Maui.Keyboard.Text};
        myStackLayout.Children.Add(providerTextEdit);
        
        productTextEdit = new()
            { IsEnabled = false, Text = appointment.ServiceName, LabelText = "Service name",  TextFontSize = 20, Keyboard = Microsoft.Maui.Keyboard.Text};
        myStackLayout.Children.Add(productTextEdit);
        
        notesMultilineEdit = new()
            { IsEnabled = false, Text = appointment.Notes, MinLineCount = 2, MaxLineCount = 4, TextFontSize = 20 , HeightRequest = 120};
        myStackLayout.Children.Add(notesMultilineEdit);
        
        myButtonStackLayout = new StackLayout
        {
            Padding = 5,
            Orientation = StackOrientation.Horizontal,
            HorizontalOptions = LayoutOptions.CenterAndExpand
        };
        // The button row is added last, below all the editors.
        myStackLayout.Children.Add(myButtonStackLayout);
    }

    /// <summary>
    /// Returns false on any exception or failed update, so the caller shows the input-error alert
    /// instead of failing.
    /// </summary>
    private async Task<bool> SubmitAppointmentAsync()
    {
        // First check the new date and time
        if (dateEdit.Date is DateTime newDate)
        {
            // The picked date replaces StartTime entirely, time of day included. The time step
            // below then sets the clock part again.
            appointment.StartTime = newDate;
        }
        if (timeEdit.Time is DateTime newTime)
        {
            // The date part comes from the date editor and the time of day from the time editor,
            // so picking 14:30 gives that day at 14:30. This reads both values through .Value.
            appointment.StartTime = dateEdit.Date.Value.Date + timeEdit.Time.Value.TimeOfDay;
        }
        
        // The end is the new start plus the saved length: a start of 14:30 plus 1:30 gives an end
        // of 16:00.
        appointment.EndTime = appointment.StartTime + duration;
        
        try
        {
            // A result starting with "::::" means the update failed.
            return !(await cloudService.UpdateAppointmentAsync(appointment)).StartsWith("::::");
        }
        catch (Exception e)
        {
            return false;
        }
    }

    #endregion

}
