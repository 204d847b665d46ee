/*
 * Java-style interface for API results, each exposing a Status.
 */
namespace Com.Google.Android.Gms.Common.Api
{
	public interface Result
	{
		// Java Methods
		Status getStatus();
	}
}
