/*
 * Mutable holder for server, store, Pos and token strings, with no validation.
 */
namespace MelnoTor;

public class StoreSetting
{
	public string Server { get; set; }
	public string StoreId { get; set; }
	public string PosId { get; set; }
	public string Token { get; set; }
}
