/*
 * Settings screen whose layout comes from the view model: each time the page appears, the view
 * model's stack layout replaces whatever MainStackLayout held, and then the stored values are
 * reloaded.
 */
namespace MelnoTor;

public partial class SettingPage : ContentPage
{
    SettingViewModel vm;

    public SettingPage()
	{
        vm = new SettingViewModel();

        BindingContext = vm;

        InitializeComponent();
    }

    protected override async void OnAppearing()
    {
        base.OnAppearing();

        MainStackLayout.Children.Clear();

        MainStackLayout.Children.Add(vm.myStackLayout);

        await vm.OnAppearing();
    }
}
