/*
 * Holds one provider entry from the providers endpoint.
 */
namespace MelnoTor.Models;

public class ProviderDto
{
	public int Id { get; set; }
	public string Name { get; set; }
	public string Phone { get; set; }
	public bool Active { get; set; }
}
