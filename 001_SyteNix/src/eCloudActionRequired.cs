using FFBase;
using UnityEngine;

namespace SyteNix
{
    /// <summary>
    /// Lists the cloud sync states that need the client to act; None means nothing is pending.
    /// </summary>
    public enum eCloudActionRequired 
	{
		None,
		ProcessDownloadedDataPending,               // Specifies we need to process downloaded data (at earliest opportunity)
        ProcessingDownloadedData,                   // Cloud data being downloaded or upoaded
        /// <summary>
        /// Game code should call DownloadedDataHasBeenProcessed() once it has used the data, or
        /// this state stays set.
        /// </summary>
        DownloadedDataReady,                        // Set until DownloadedDataHasBeenProcessed() is called
        NotifyClientUpdateRequired,                 // Set when the server has detected that a cloud upgrade is required.
        ConflictResolution,                         // Specifies that there is a data conflict that needs to be resolved.
	};
}
