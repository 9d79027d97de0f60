/*
 * Shows alerts, yes/no confirmations and a phone-number prompt on the current main page. The Async
 * methods return the dialog tasks directly. ShowAlert and ShowConfirmation dispatch those calls
 * through the page's dispatcher and return at once, and ShowConfirmation passes the user's choice
 * to a callback.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace MelnoTor.Services
{
	// service implementation as a pop-up message alerts
	public class AlertService : IAlertService
	{
		public AlertService() { }

		public Task ShowAlertAsync(string title, string message, string cancel = "OK")
		{
			return Application.Current.MainPage.DisplayAlert(title, message, cancel);
		}

		public Task<bool> ShowConfirmationAsync(string title, string message, string accept = "Yes", string cancel = "No")
		{
			return Application.Current.MainPage.DisplayAlert(title, message, accept, cancel);
		}
		/// <summary>
		/// Input is capped at 10 characters and uses the telephone keyboard, but nothing here
		/// checks that the text is digits.
		/// </summary>
		public async Task<string> RequirePhoneNumberInputAsync(string title, string message, string accept = "Submit",
			string cancel = "Cancel")
		{
			// Show Dialog with prompt for text
			return await Application.Current.MainPage.DisplayPromptAsync(
				title,
				message,
				accept: accept,
				cancel: cancel,
				placeholder: "enter 10 digit phone number",
				maxLength: 10,
				keyboard: Keyboard.Telephone,
				initialValue: "");
		}

		public void ShowAlert(string title, string message, string cancel = "OK")
		{
			Application.Current.MainPage.Dispatcher.Dispatch(async () =>
			{
				await ShowAlertAsync(title, message, cancel);
			});
		}

		/// <summary>
		/// The callback runs on the dispatcher after the dialog closes and gets true when the
		/// accept button is chosen.
		/// </summary>
		public void ShowConfirmation(string title, string message, Action<bool> callback, string accept = "Yes", string cancel = "No")
		{
			Application.Current.MainPage.Dispatcher.Dispatch(async () =>
			{
				var result = await ShowConfirmationAsync(title, message, accept, cancel);
				callback(result);
			});
		}
	}
}
