/*
 * Gives typed operations on categories, providers and appointments by calling relative endpoints
 * through PrinozoApi instances created in the constructor. Read methods pass through whatever
 * PrinozoApi returns, so failures arrive as empty objects or lists, not exceptions. Write methods
 * store the response text in ResultString and return it. Because ResultString is kept on the
 * instance, a call with a null DTO returns the previous call's text.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MelnoTor.Models;

namespace MelnoTor.Helpers;

/// <summary>
/// Typed calls to the store's cloud endpoints. Every PrinozoApi here shares App.httpClient.
/// </summary>
public class PrinozoCloudService : IPrinozoCloudService
{
	private PrinozoApi<List<AppointmentDto>> appointmentListApi;
	private PrinozoApi<AppointmentDto> appointmentApi;
	private PrinozoApi<List<ProviderDto>> providerListApi;
	private PrinozoApi<List<CategoryDto>> catListApi;
	public string ResultString { get; set; }

	public PrinozoCloudService()
	{
		// Starts empty, so a first write with a null DTO returns "" instead of null.
		ResultString = string.Empty;
		// The first PrinozoApi set up the shared client if none exists yet.
		appointmentApi = new PrinozoApi<AppointmentDto>();
		appointmentListApi = new PrinozoApi<List<AppointmentDto>>();
		providerListApi = new PrinozoApi<List<ProviderDto>>();
		catListApi = new PrinozoApi<List<CategoryDto>>();
	}

	public async Task<List<CategoryDto>> GetCategoriesAsync()
	{
		return await catListApi.GetAsync("categories");
	}
	public async Task<List<ProviderDto>> GetProvidersAsync()
	{
		return await providerListApi.GetAsync("providers");
	}

	public async Task<AppointmentDto> GetAppointmentAsync(string appointmentId)
	{
		// The id is appended as given; for example, "17" requests appointments/17.
		return await appointmentApi.GetAsync("appointments/" + appointmentId);
	}

	public async Task<List<AppointmentDto>> GetAppointmentsAsync(System.DateTime startDate, System.DateTime endDate)
	{
		// Dates are written in the culture-independent sortable form, e.g. 2026-12-14T00:00:00.
		return await appointmentListApi.GetAsync($"appointments?startDate={startDate:s}&endDate={endDate:s}");
	}

	/// <summary>
	/// The result is the response body on 201 Created and "::::"-prefixed text otherwise.
	/// </summary>
	public async Task<string> PostNewAppointmentAsync(AppointmentDto appointmentDto)
	{
		try
		{
			if(appointmentDto !=null)
			{
				ResultString = await appointmentApi.PostAsync("appointments", appointmentDto);
			}
		}
		catch (System.Exception ex)
		{
			// PostAsync and PutAsync serialize outside their own try blocks, so serialization
			// errors are caught here instead.
			ResultString = ex.Message; 
		}
		return ResultString;
	}

	public async Task<string> UpdateAppointmentAsync(AppointmentDto appointmentDto)
	{
		try
		{
			if (appointmentDto != null)
			{
				// The PUT goes to the collection path, with no id in the URL.
				ResultString = await appointmentApi.PutAsync("appointments", appointmentDto);
			}
		}
		catch (System.Exception ex)
		{
			ResultString = ex.Message;
		}
		return ResultString;
	}

	public async Task<string> SendAppointmentRemindersAsync()
	{
		try
		{
			// A new instance is created on each call. Its GET reads the body as a JSON string and
			// returns "" on null or failure.
			var api = new PrinozoApi<string>();
			ResultString = await api.GetAsync("appointments?smsUser=<SMS_USER>");
		}
		catch (System.Exception ex)
		{
			ResultString = ex.Message;
		}
		return ResultString;
	}
}
