/*
 * Declares showing an alert, awaited or not; cancel text defaults to OK.
 */
using System.Threading.Tasks;

namespace MelnoTor.Services
{
	public interface IAlertService
	{
		Task ShowAlertAsync(string title, string message, string cancel = "OK");

		void ShowAlert(string title, string message, string cancel = "OK");
	}
}
