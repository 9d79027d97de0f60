/*
 * Declares navigating to a view model's page and back.
 */
using System.Threading.Tasks;

namespace MelnoTor.Services
{
	public interface INavigationService
	{
		Task NavigateToAsync<TViewModel>() where TViewModel : BaseViewModel;

		Task GoBackAsync();
	}
}
