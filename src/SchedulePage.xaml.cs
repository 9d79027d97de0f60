/*
 * Schedule page that wires the view model's navigation callbacks to push a new-appointment page
 * for a start time or an edit page for an appointment. On each appearance, it awaits the view
 * model's load and then shows the view model's stack layout.
 */
namespace MelnoTor;

public partial class SchedulePage : ContentPage
{
	SchedulerViewModel vm;
	
	public SchedulePage()
	{
		vm = new SchedulerViewModel();
        BindingContext = vm;

        InitializeComponent();

        ActionCmdInit();
    }
    private void ActionCmdInit()
    {
        // Callbacks are assigned only when null, so any already set on the view model are kept.
        if ( vm.GotoAppointmentForm == null)
        {
            vm.GotoAppointmentForm = async (startTime) =>
            {
                await Navigation.PushAsync(new NewAppointmentPage(startTime));
            };
        }

        if ( vm.GoToEditPage == null)
        {
            vm.GoToEditPage = async (appointment) =>
            {
              await Navigation.PushAsync(new EditAppointmentPage(appointment));
            };
        }

    }

    protected async override void OnAppearing()
    {
        base.OnAppearing();

        // The layout is swapped in only after loading completes, so the refreshed stack layout is
        // what gets shown.
        await vm.OnAppearing();

        MainStackLayout.Children.Clear();
        MainStackLayout.Children.Add(vm.myStackLayout);

    }



}
