/*
 * Runs the two-argument Data overload between cancellation checks, throwing
 * OperationCanceledException if the token is cancelled before or after.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;

namespace RailApp.Helpers
{
	public partial class Process
	{
	    public static string Data(int mode, string data, CancellationToken cts)
	    {
	        if (cts.IsCancellationRequested)
	            cts.ThrowIfCancellationRequested();

	        // This call gets no token, so cancelling during it takes effect only afterwards and
	        // discards its result.
	        string ret = Data(mode, data);

	        if (cts.IsCancellationRequested)
	            cts.ThrowIfCancellationRequested();

	        return ret;
	        }
	}
}
