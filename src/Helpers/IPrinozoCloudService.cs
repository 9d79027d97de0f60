/*
 * Declares the async calls for reading categories, providers and appointments, one by id or all in
 * a date range, and for posting or updating an appointment, each returning a string.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using MelnoTor.Models;

namespace MelnoTor.Helpers;

public interface IPrinozoCloudService
{
	Task<List<CategoryDto>> GetCategoriesAsync();
	Task<List<ProviderDto>> GetProvidersAsync();
	Task<AppointmentDto> GetAppointmentAsync(string appointmentId);
	Task<List<AppointmentDto>> GetAppointmentsAsync(System.DateTime startDate, System.DateTime endDate);
	Task<string> PostNewAppointmentAsync(AppointmentDto appointmentDto);
	Task<string> UpdateAppointmentAsync(AppointmentDto appointmentDto);
}
