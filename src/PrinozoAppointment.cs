/*
 * A plain data class for a scheduled appointment. It holds start and end times, a status string,
 * customer, service and provider ids and names, and subject, label id and location fields.
 */
using DevExpress.Maui.Scheduler;

namespace MelnoTor;

public class PrinozoAppointment
{
    //4 required by Appointment model
    public int Id { get; set; }

    public DateTime StartTime { get; set; }

    public DateTime EndTime { get; set; }

    public string Status { get; set; }

    public long CustomerId { get; set; }

    public string CustomerName { get; set; }

    public string CustomerPhone { get; set; }

    public long ServiceId { get; set; }

    public string ServiceName { get; set; }

    public long ProviderId { get; set; }

    public string ProviderName { get; set; }

    public string Subject { get; set; }

    public int LabelId { get; set; }

    public string Location { get; set; }

}
