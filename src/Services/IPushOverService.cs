/*
 * Declares pushing a message with an optional user key and token.
 */
using System.Threading.Tasks;

namespace MelnoTor.Services
{
	public interface IPushOverService
	{
		Task PushMessageAsync(string message, string userKey = null, string api_Token = null);
	}
}
