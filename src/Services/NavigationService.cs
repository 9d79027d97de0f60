using System.Threading.Tasks;
using Microsoft.Maui.Controls;

namespace MelnoTor.Services
{
	// Navigates through the Shell, as the app's pages do.
	public class NavigationService : INavigationService
	{
		/// <summary>
		/// Shows the page of the view model, e.g. SettingViewModel gives the route App registers for
		/// SettingPage.
		/// </summary>
		public Task NavigateToAsync<TViewModel>() where TViewModel : BaseViewModel
		{
			return Shell.Current.GoToAsync(typeof(TViewModel).FullName.Replace("ViewModel", "Page"));
		}

		public Task GoBackAsync()
		{
			return Shell.Current.GoToAsync("..");
		}
	}
}
