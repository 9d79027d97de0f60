using System.Collections.Generic;
using System.Threading.Tasks;
using MelnoTor.Models;

namespace MelnoTor.Helpers;

public interface IPrinozoCloudService
{
	Task<List<CategoryDto>> GetCategoriesAsync();
	Task<List<ProviderDto>> GetProvidersAsync();
	Task<AppointmentDto> GetAppointmentAsync(string ApointmentId);
	Task<List<AppointmentDto>> GetAppointmentsAsync(System.DateTime startDate, System.DateTime endDate);
	/// <summary>
	/// The tests expect a body starting with "{" on Created, and "::::" before the body on any
	/// other status.
	/// </summary>
	Task<string> PostNewAppoimentAsync(AppointmentDto appointmentDto);
	Task<string> UpdateAppoimentAsync(AppointmentDto appointmentDto);
}
