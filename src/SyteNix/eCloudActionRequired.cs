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
        UseCloudData,                               // Downloaded cloud data has been applied to the local data (ApplyDownloadedData)

        // The names User and MenuUI use for the states above.
        DATA_DOWNLOADED = ProcessDownloadedDataPending, // A sync brought data down; call ProcessDownloadedData
        USER_RESOLVING = DownloadedDataReady,       // The data differs from the local data; ApplyDownloadedData applies it
        REQUIRES_UPDATE = NotifyClientUpdateRequired, // The server refuses this client version
        FAILED_SYNC = ConflictResolution,           // The sync waits for the player to choose local or cloud data
        UpdateLocalUserData = DATA_DOWNLOADED,
        PushLocalUserData = FAILED_SYNC,
	};
}
