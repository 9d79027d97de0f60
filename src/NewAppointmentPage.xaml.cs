/*
 * A page for entering a new appointment at a given start time, with all form logic delegated to
 * its view model. Each time the page appears it shows the view model's rebuilt form, and the
 * submit button calls the view model's submit method.
 */
using Microsoft.Maui.Controls;

namespace MelnoTor;

public partial class NewAppointmentPage : ContentPage
{
    NewAppointmentViewModel vm;

    public NewAppointmentPage(DateTime startTime)
    {
        vm = new NewAppointmentViewModel(startTime);
        BindingContext = vm;

        InitializeComponent();
    }
    //lifecycle
    protected override void OnAppearing()
    {
        base.OnAppearing();

        // myView is the single StackLayout created in the view model's constructor, so the editors
        // that vm.OnAppearing adds next still appear here.
        MainLayout.Content = vm.myView;
        vm.OnAppearing();
    }
    private async void Submit_OnClicked(object sender, EventArgs e)
    {
        await vm.SubmitAsync();
    }
}
