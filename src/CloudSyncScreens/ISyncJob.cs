/*
 * Contract for a sync job driven by Start and a bool-returning Update.
 */
namespace CloudSyncScreens
{
	public interface ISyncJob
	{
		// Public Methods
		void Start();
		bool Update();
	}
}
