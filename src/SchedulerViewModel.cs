/*
 * Drives a DevExpress scheduler screen that shows appointments in either a week view or a day
 * view, hosted as the single child of a stack layout. On appearing, it builds the shared HTTP
 * client from secure storage once, fills the app-wide provider and product lists, then loads the
 * next 60 days of appointments into the week view. The Today, Day and Week commands move or swap
 * the active view, and each swap reloads the data. A double tap on a slot hands its start time to
 * GotoAppointmentForm, and a long press on an appointment fetches its details for GoToEditPage.
 * Both callbacks are invoked without a null check, so they need to be assigned before the views
 * receive gestures.
 */
using DevExpress.Maui.Scheduler;
using MelnoTor.Models;
using System.Net.Http.Headers;

namespace MelnoTor;

public class SchedulerViewModel : BaseViewModel
{
    /// <summary>
    /// Receives the tapped slot's start time, and is called only after the two-hour lead check in
    /// the double-tap handlers passes.
    /// </summary>
    public Action<DateTime>? GotoAppointmentForm;

    /// <summary>
    /// Receives the appointment record fetched by id after a long press on it.
    /// </summary>
    public Action<AppointmentDto>? GoToEditPage;

    /// <summary>
    /// Holds the currently shown scheduler view as its only child, and GoToToday treats that first
    /// child as the active view.
    /// </summary>
    public StackLayout myStackLayout { get; set; }

    public WeekView myWeekView { get; set; }

    public DayView myDayView { get; set; }

    public SchedulerViewModel()
    {
        myStackLayout = new StackLayout();

        myWeekView = new WeekView();
        myWeekView.Start = DateTime.Today;
        myWeekView.WorkTime = new TimeSpanRange(new TimeSpan(8, 0, 0), new TimeSpan(23, 0, 0));
        myWeekView.CellMinHeight = 60;
        // The week view shows only the 8:00 to 23:00 work range.
        myWeekView.ShowWorkTimeOnly = true;
        myWeekView.DoubleTap += MyWeekView_DoubleTap;
        myWeekView.LongPress += MyWeekView_LongPress;

        myDayView = new DayView();
        myDayView.Start = DateTime.Today;
        myDayView.WorkTime = new TimeSpanRange(new TimeSpan(8, 0, 0), new TimeSpan(23, 0, 0));
        myDayView.CellMinHeight = 60;
        // Unlike the week view, the day view shows all 24 hours, with 8:00 to 23:00 only marked as
        // work time.
        myDayView.ShowWorkTimeOnly = false;
        myDayView.DoubleTap += MyDayView_DoubleTap;
        myDayView.LongPress += MyDayView_LongPress;

        //Initialize my command view property getter
        TodayCmd = new Command(GoToToday);
        // Each switch reloads appointments into the chosen view, which also makes it the visible
        // one.
        DayViewCmd = new Command(async () => await LoadViewDataAsync(myDayView));
        WeekViewCmd = new Command(async () => await LoadViewDataAsync(myWeekView));

        //no await here
        _ = CheckSetupRequiredAsync();
    }

    /// <summary>
    /// Sends the user to settings when the host server or the store id is missing, since
    /// InitiateHttpBaseAddress needs both to build the client.
    /// </summary>
    private async Task CheckSetupRequiredAsync()
    {
        var server = await SecureStorage.GetAsync("HostServer");
        var storeId = await SecureStorage.GetAsync("StoreId");

        if (string.IsNullOrEmpty(server) || string.IsNullOrEmpty(storeId))
        {
            await navigationService.NavigateToAsync<SettingViewModel>();
        }
    }

    private void GoToToday()
    {
        //get the current active view
        if (myStackLayout?.Children?.FirstOrDefault() is ViewBase activeView)
        {
            // Only moves the view back to today, and the loaded appointment range stays unchanged.
            activeView.Start = DateTime.Today;
        }
    }

    public Command TodayCmd { get; set; }

    public Command DayViewCmd { get; set; }

    public Command WeekViewCmd { get; set; }

    private async void MyDayView_LongPress(object sender, SchedulerGestureEventArgs e)
    {
        // AppointmentInfo is null when the press lands on an empty slot, which leads to the alert
        // instead.
        var appointmentItem = e.AppointmentInfo?.Appointment;

        if (appointmentItem != null)
        {
            await ShowAppointmentEditPage(appointmentItem);
        }
        else
        {
            await alertService.ShowAlertAsync("No Appointment exists on this time slot", "", "OK");
        }
    }

    private async void MyWeekView_LongPress(object sender, SchedulerGestureEventArgs e)
    {
        var appointmentItem = e.AppointmentInfo?.Appointment;

        if (appointmentItem != null)
        {
            await ShowAppointmentEditPage(appointmentItem);
        }
        else
        {
            await alertService.ShowAlertAsync("No Appointment exists on this time slot", "", "OK");
        }
    }

    private async Task ShowAppointmentEditPage(AppointmentItem appointmentItem)
    {
        if (appointmentItem != null)
        {
            // Fetches the full record by id rather than using the scheduler item, which holds only
            // the fields copied in LoadViewDataAsync.
            var appointmentDto = await cloudService.GetAppointmentAsync(appointmentItem.Id.ToString());

            GoToEditPage(appointmentDto);
        }
    }

    private void MyDayView_DoubleTap(object sender, SchedulerGestureEventArgs e)
    {
        // Both lists are filled by InitiateDataLists, and if either is still empty the form is not
        // opened.
        if (!App.TechNames.Any() || !App.ProductNames.Any())
        {
            alertService.ShowAlert("Data still loading...", "Please wait for data fully loaded and try again.", "OK");
        }
        else
        {
            var start = e.IntervalInfo.Start;

            // For example, at 10:00 a slot starting at 11:30 fails because 11:30 is not after
            // 12:00, so the alert shows, while a 12:30 slot opens the form.
            if (start > DateTime.Now.AddHours(2))
                GotoAppointmentForm(start);
            else
                alertService.ShowAlert("Too Short Appointment", "Must be more than 2 hours", "OK");
        }
    }

    private void MyWeekView_DoubleTap(object sender, SchedulerGestureEventArgs e)
    {
        if (!App.TechNames.Any() || !App.ProductNames.Any())
        {
            alertService.ShowAlert("Data still loading...", "Please wait for full data loaded and try again.", "OK");
        }
        else
        {
            var start = e.IntervalInfo.Start;

            if (start > DateTime.Now.AddHours(2))
                GotoAppointmentForm(start);
            else
                alertService.ShowAlert("Too Short Appointment", "Must be more than 2 hours", "OK");
        }
    }

    public async Task OnAppearing()
    {
        Title = "PRINOZO Scheduler";

        IsBusy = true;

        //init httpclient if not already
        if (App.httpClient == null)
        {
            // These run only while no client exists; when the server or store id is missing the
            // client stays null, so later appearances run both steps again.
            await InitiateHttpBaseAddress();
            await InitiateDataLists();
        }

        //always load today onwards
        await LoadViewDataAsync(myWeekView);

        IsBusy = false;
    }

    private async Task InitiateHttpBaseAddress()
    {
        App.StoreSetting.Server = await SecureStorage.GetAsync("HostServer");
        App.StoreSetting.StoreId = await SecureStorage.GetAsync("StoreId");
        App.StoreSetting.PosId = await SecureStorage.GetAsync("PosId");

        if (!string.IsNullOrEmpty(App.StoreSetting.Server) && !string.IsNullOrEmpty(App.StoreSetting.StoreId))
        {
            App.httpClient = new HttpClient();

            // The trailing slash after api lets relative request paths resolve under that segment
            // instead of replacing it.
            App.httpClient.BaseAddress = new Uri($"https://{App.StoreSetting.Server}.gposdev.example/{App.StoreSetting.StoreId}/api/");

            App.httpClient.DefaultRequestHeaders.Accept.Clear();

            App.httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

            App.httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", "BASIC_AUTH_CREDENTIALS_PLACEHOLDER");
        }
    }

    private async Task InitiateDataLists()
    {
        await GetProvidersAsync();
        await GetCategoriesAsync();
    }

    private async Task GetProvidersAsync()
    {
        var providerDtos = await cloudService.GetProvidersAsync();
        if (providerDtos != null)
        {
            foreach (var provider in providerDtos)
            {
                if (!string.IsNullOrEmpty(provider.Name))
                {
                    // Entries are stored as name and id joined by a pipe, so provider Alpha with
                    // id 7 becomes "Alpha|7"; providers without a name are skipped.
                    App.TechNames.Add($"{provider.Name}|{provider.Id}");
                }
            }
        }
    }

    private async Task GetCategoriesAsync()
    {
        var categoryDtos = await cloudService.GetCategoriesAsync();
        if (categoryDtos != null)
        {
            // Two fixed choices always come first, followed by each category as an uppercase
            // header with its products indented below, each level ordered by DisplayOrder; a null
            // result leaves the list untouched.
            App.ProductNames.Add("--  NO SERVICE  --");
            App.ProductNames.Add("--  ALLDAY OFF  --");

            foreach (var itemCategory in categoryDtos.OrderBy(x => x.DisplayOrder))
            {
                App.ProductNames.Add("***  " + itemCategory.Name.ToUpper() + "  ***");

                // Null product groups or product lists count as empty, so a category can appear as
                // a header alone.
                foreach (var itemList in itemCategory.ListProducts?.OrderBy(x => x.DisplayOrder) ?? Enumerable.Empty<ListProductDto>())
                {
                    foreach (var itemProduct in itemList.Products?.OrderBy(x => x.DisplayOrder) ?? Enumerable.Empty<ProductDto>())
                    {
                        App.ProductNames.Add(".  " + itemProduct.Name + " ");
                    }
                }
            }
        }
    }

    public async Task LoadViewDataAsync(ViewBase viewBase)
    {
        var start = DateTime.Today;
        // The range runs from midnight today to midnight 60 days later, regardless of where the
        // view is scrolled.
        var end = DateTime.Today.AddDays(60);

        var appointments = await cloudService.GetAppointmentsAsync(start, end);

        // A fresh storage replaces the old one, so earlier items are dropped rather than
        // duplicated on reload.
        viewBase.DataStorage = new SchedulerDataStorage();

        foreach (var appointment in appointments)
        {
            AppointmentItem appointmentItem = viewBase.DataStorage.CreateAppointmentItem();

            appointmentItem.Id = appointment.Id;
            appointmentItem.Start = appointment.StartTime;
            appointmentItem.End = appointment.EndTime;
            // The first line shows the uppercased provider name and the customer, and the second
            // line shows the service.
            appointmentItem.Subject = $"{appointment.ProviderName.ToUpper()} | {appointment.CustomerName}\n{appointment.ServiceName}  ";
            // Maps each known status string to a label id; any other status, including text cased
            // differently, gets 6 because the match is case-sensitive.
            switch (appointment.Status)
            {
                case "New":
                    appointmentItem.LabelId = 3;
                    break;
                case "Arrived":
                    appointmentItem.LabelId = 8;
                    break;
                case "Completed":
                    appointmentItem.LabelId = 4;
                    break;
                case "Confirmed":
                    appointmentItem.LabelId = 10;
                    break;
                case "Cancelled":
                    appointmentItem.LabelId = 0;
                    break;
                case "Reminded":
                    appointmentItem.LabelId = 5;
                    break;
                default:
                    appointmentItem.LabelId = 6;
                    break;
            }

            // Location carries the provider id as text.
            appointmentItem.Location = appointment.ProviderId.ToString();

            viewBase.DataStorage.AppointmentItems.Add(appointmentItem);
        }

        // Clearing first keeps exactly one view in the layout, which GoToToday relies on.
        myStackLayout.Children.Clear();

        myStackLayout.Children.Add(viewBase);
    }
}
