/*
 * Holds one appointment as sent to and read from the appointments endpoints.
 */
namespace MelnoTor.Models;

public  class AppointmentDto
{
	/// <summary>
	/// New instances default to a 30-minute slot from the local current time. Times supplied by
	/// JSON replace these defaults.
	/// </summary>
	public AppointmentDto()
	{
		StartTime = System.DateTime.Now;
		EndTime = System.DateTime.Now.AddMinutes(30);

	}

	public int Id { get; set; }
	public System.DateTime StartTime { get; set; }
	public System.DateTime EndTime { get; set; }
	public string Status { get; set; }
	public int CustomerId { get; set; }
	public string CustomerName { get; set; }
	public string CustomerPhone { get; set; }
	public int ServiceId { get; set; }
	public string ServiceName { get; set; }
	public int ProviderId { get; set; }
	public string ProviderName { get; set; }
	public string Notes { get; set; }
}
