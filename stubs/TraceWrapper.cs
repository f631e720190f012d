// Stand-in for the maker's tracing library (GoldPocket.Util.Tracing), which no registry serves.
// It holds only the member this service calls and hands the message on to System.Diagnostics.Trace.
namespace GoldPocket.Util.Tracing
{
	public class TraceWrapper
	{
		public static void TraceError(string message)
		{
			System.Diagnostics.Trace.TraceError(message);
		}
	}
}
