/*
 * Code-behind that creates an EditAppointmentViewModel for the given appointment and makes it the
 * binding context. It passes the page's appearing event and its four button clicks to the view
 * model.
 */
using MelnoTor.Models;

namespace MelnoTor;

public partial class EditAppointmentPage : ContentPage
{
    private EditAppointmentViewModel vm;
    public EditAppointmentPage(AppointmentDto appointmentDto)
    {
        vm = new EditAppointmentViewModel(appointmentDto);
        BindingContext = vm;
        InitializeComponent();
        // This has to come after InitializeComponent, because MainStackLayout exists only once the
        // XAML is loaded.
        MainStackLayout.Children.Add(vm.myStackLayout);
    }
    protected override void OnAppearing()
    {
        base.OnAppearing();
        // The view model rebuilds its editors each time the page appears.
        vm.OnAppearing();
    }
    private async void Update_OnClicked(object sender, EventArgs e)
    {
        await vm.SubmitAsync();
    }
    private async void Confirm_OnClicked(object sender, EventArgs e)
    {
        await vm.ConfirmAsync();
    }
    private async void Complete_OnClicked(object sender, EventArgs e)
    {
        await vm.CompleteAsync();
    }
    private async void Cancel_OnClicked(object sender, EventArgs e)
    {
        await vm.CancelAsync();
    }
}
