/*
 * Java-style callback that receives one result whose type R implements Result.
 */
namespace Com.Google.Android.Gms.Common.Api
{
	public interface ResultCallback<R> where R : Result
	{
		// Java Methods
		void onResult(R arg_Result_1);
	}
}
