/*
 * Builds a new-appointment form in code and turns its input into an AppointmentDto posted to the
 * cloud service. OnAppearing loads technician and service names from App, then refills myView with
 * editors kept in the properties below. SubmitAsync calls SubmitAppointment, which reads those
 * editors, so OnAppearing must run first. The result decides which alert is shown and whether
 * navigation goes back. IsBusy, alertService, navigationService and cloudService are inherited
 * from BaseViewModel.
 */
using Microsoft.Maui.Controls;
using DevExpress.Maui.Editors;
using System.Collections.ObjectModel;
using MelnoTor.Models;

namespace MelnoTor;

public class NewAppointmentViewModel : BaseViewModel
{
    /// <summary>
    /// Created once in the constructor and never replaced; OnAppearing only swaps its children, so
    /// a page holding it as content shows the current form.
    /// </summary>
    public StackLayout myView { get; set; }
    /// <summary>
    /// These editor properties stay null until OnAppearing runs, and SubmitAppointment dereferences
    /// them without checks.
    /// </summary>
    public DateEdit dateEdit { get; set; }
    public TimeEdit timeEdit { get; set; }
    public TextEdit phoneTextEdit { get; set; }
    public TextEdit nameTextEdit { get; set; }
    public Picker providerPicker { get; set; }
    public Picker productPicker1 { get; set; }
    public Picker productPicker2 { get; set; }
    public Picker productPicker3 { get; set; }
    public Picker durationPicker { get; set; }
    public MultilineEdit notesMultilineEdit { get; set; }

    public NewAppointmentViewModel(DateTime startTime)
    {
        this.StartTime = startTime;

        myView = new StackLayout { Padding = 5 };
    }

    //methods
    internal async Task SubmitAsync()
    {
        IsBusy = true;

        bool success =  await SubmitAppointment();

        if (success)
        {
            IsBusy = false;
            alertService.ShowAlert("Appointment added", "", "OK");
            // Navigates back only on success; on failure the page stays open so the input can be
            // corrected.
            await navigationService.GoBackAsync();
        }
        else
        {
            IsBusy = false;
            alertService.ShowAlert("Invalid data input", "Check your appointment request and try again", "OK");
        }
        IsBusy = false;
    }

    //properties
    public string Phone { get; set; }
    /// <summary>
    /// Name and Phone only seed the editors' initial text; typed input stays in the editors and is
    /// not copied back.
    /// </summary>
    public string Name { get; set; }
    public int Duration { get; set; }
    public string Notes { get; set; }
    public void OnAppearing()
    {
        IsBusy = true;
        // The lists must be rebuilt before the pickers below are created, because each picker
        // takes its ItemsSource at construction.
        GetProviders();
        GetCategories();
        IsBusy = false;

        // calendars 
        dateEdit = new DateEdit
        {
            Date = StartTime,
            LabelText = "Appointment date",
            TextFontSize = 20,
            TextHorizontalAlignment = TextAlignment.Start,
            IsDateIconVisible = true,
            DisplayFormat = "d",
            PlaceholderText = "Please select date"
        };
        // Every call replaces myView's editors with a fresh set, and the properties point at it.
        myView.Children.Clear();
        myView.Children.Add(dateEdit);

        // At submit, only the time of day is taken from this editor; the date comes from dateEdit.
        timeEdit = new TimeEdit
        {
            Time = StartTime,
            LabelText = "Appointment time",
            TextFontSize = 20,
            TextHorizontalAlignment = TextAlignment.Start,
            IsTimeIconVisible = true,
            PlaceholderText = "Please select time"
        };
        myView.Children.Add(timeEdit);

		phoneTextEdit = new TextEdit
        {
            Text = Phone,
            LabelText = "Client's phone",
            TextFontSize = 18,
            Mask = "(000) 000-0000",
            HelpText = "Do not enter country code",
            ErrorText = "Invalid phone",
            Keyboard = Keyboard.Telephone,
            PlaceholderText = "Please enter client's phone",
        };
        myView.Children.Add(phoneTextEdit);

        // The requirement is enforced only by SubmitAppointment, which rejects an empty name.
        nameTextEdit = new TextEdit
        {
            Text = Name,
            LabelText = "Client's name",
            TextFontSize = 18,
            HelpText = "* Required",
            ErrorText = "Name is required",
            Keyboard = Keyboard.Text,
            PlaceholderText = "Please enter client's name"
        };
        myView.Children.Add(nameTextEdit);

        // An item may have the form "name|id"; SubmitAppointment splits it on '|'.
        providerPicker = new Picker
        {
            Title = "Select technician",
            FontSize = 18,
            HeightRequest = 80,
            ItemsSource = TechNameList
		};
        myView.Children.Add(providerPicker);

        productPicker1 = new Picker
        {
            Title = "Select service",
            FontSize = 18,
            HeightRequest = 80,
            ItemsSource = ProductNameList
        };
        // The second service picker is shown only after picker 1 holds an item that does not
        // contain "NO SERVICE". Any other choice hides and clears it.
        productPicker1.SelectedIndexChanged += (sender, args) =>
        {
            // productPicker2 is assigned further down; the lambda reads the property only when the
            // event fires, after OnAppearing has finished.
            if ((productPicker1.SelectedItem != null)
                && (!productPicker1.SelectedItem.ToString().Contains("NO SERVICE")))
            {
                productPicker2.IsVisible = true;
            }
            else 
            { 
                productPicker2.IsVisible = false;
                // Clearing keeps a hidden picker's value out of ServiceName. If picker 2 had a
                // selection, this also fires its handler, which in turn hides and clears picker 3.
                productPicker2.SelectedItem = null;
            }
        };
        myView.Children.Add(productPicker1);

        productPicker2 = new Picker
        {
            IsVisible = false,
            Title = "Select service (optional)",
            FontSize = 18,
            HeightRequest = 80,
            ItemsSource = ProductNameList
        };
        // Same chaining one level down: picker 3 appears only for a picker 2 item that does not
        // contain "NO SERVICE".
        productPicker2.SelectedIndexChanged += (sender, args) =>
        {
            if ((productPicker2.SelectedItem != null)
                && (!productPicker2.SelectedItem.ToString().Contains("NO SERVICE")))
            {
                productPicker3.IsVisible = true;
            }
            else
            {
                productPicker3.IsVisible = false;
                productPicker3.SelectedItem = null;
            }
        };
        myView.Children.Add(productPicker2);

        productPicker3 = new Picker
        {
            IsVisible = false,
            Title = "Select service (optional)",
            FontSize = 18,
            HeightRequest = 80,
            ItemsSource = ProductNameList
        };
        myView.Children.Add(productPicker3);

        // Some entries carry an apostrophe that SubmitAppointment strips before parsing minutes,
        // so "90'" becomes 90 and "480" stays 480.
        durationPicker = new Picker
        {
            Title = "Service time",
            FontSize = 20,
            HeightRequest = 80,
            ItemsSource = new List<string> { "30'", "60'", "90'", "120", "150", "180", "480" }
        };
        myView.Children.Add(durationPicker);

        notesMultilineEdit = new MultilineEdit
        {
            LabelText = "Notes",
            MinLineCount = 2,
            MaxLineCount = 4,
            TextFontSize = 20,
            HeightRequest = 120
        };
        myView.Children.Add(notesMultilineEdit);
    }
    void GetProviders()
    {
        // A new collection copied from App.TechNames is built on every appearance.
        TechNameList = new ObservableCollection<string>(App.TechNames);
    }
    void GetCategories()
    {
        ProductNameList = new ObservableCollection<string>(App.ProductNames);
    }
    //* Properties
    public DateTime StartTime { get; set; }
    public ObservableCollection<string> ProductNameList { get; set; }
    public string SelectedProductName { get; set; }
    public ObservableCollection<string> TechNameList { get; set; }
    public string SelectedTechName { get; set; }

    //* methods
    public async Task<bool> SubmitAppointment()
    {
        // Phone, name, technician, first service and duration are required; any empty one returns
        // false without posting.
        if (string.IsNullOrEmpty(phoneTextEdit.Text)
            || string.IsNullOrEmpty(nameTextEdit.Text)
            || (providerPicker.SelectedItem == null)
            || (productPicker1.SelectedItem == null)
            || (durationPicker.SelectedItem == null)
            )
        {
            return false;
        }
        // StartTime joins dateEdit's date with timeEdit's time of day, so a chosen day and 14:30
        // give that day at 14:30.
        AppointmentDto newAppointment = new AppointmentDto();

        // start and end time are those from beginning
        // duration is always filled; but we will use this as safety
        newAppointment.StartTime = dateEdit.Date.Value.Date + timeEdit.Time.Value.TimeOfDay;
		// For "120", durationMins is 120 and EndTime is StartTime plus two hours. If parsing
		// fails, durationMins is 0 and EndTime equals StartTime.
		Int32.TryParse(durationPicker.SelectedItem.ToString().Replace("'",""),out Int32 durationMins);
        newAppointment.EndTime = newAppointment.StartTime.AddMinutes(durationMins);

        // customer phone, name

        newAppointment.CustomerPhone = phoneTextEdit.Text;
        newAppointment.CustomerName = nameTextEdit.Text;

        // technician name and ID
        var pickerContent = providerPicker.SelectedItem.ToString().Split('|');
        // For "Tech|12", ProviderName is "Tech" and ProviderId is 12. Without '|', the whole item
        // becomes the name and ProviderId is left unset.
        newAppointment.ProviderName = pickerContent[0];
        if (pickerContent.Length > 1)
        {
            // A non-numeric id part makes TryParse yield 0.
            Int32.TryParse(pickerContent[1], out Int32 providerId);
            newAppointment.ProviderId = providerId;
        }

        // services
        newAppointment.ServiceName = productPicker1.SelectedItem.ToString();

        if (productPicker2.SelectedItem != null)
        {
            // Names are appended with no separator, so "Cut" followed by "Wash" gives "CutWash".
            newAppointment.ServiceName += productPicker2.SelectedItem.ToString();
        }
        if (productPicker3.SelectedItem != null)
        {
            newAppointment.ServiceName += productPicker3.SelectedItem.ToString();
        }
        newAppointment.Notes = notesMultilineEdit.Text;
        // submit here

        try
        {
            // Any exception from the cloud call, or a result starting with "::::" (not sent or not
            // created), is reported as invalid input.
            return !(await cloudService.PostNewAppointmentAsync(newAppointment)).StartsWith("::::");
        }
        catch (Exception)
        {
            // Any exception here is reported to SubmitAsync as invalid input.
            return false;
        }
    }

}
