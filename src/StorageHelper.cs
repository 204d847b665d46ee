using UnityEngine;
using System;
using System.IO;

public static class StorageHelper 
{
	public static decimal GetAvailableSpaceInMegabytes()
	{
		return GetAvailableSpaceInBytes() / 1024M / 1024M;
	}

	public static decimal GetAvailableSpaceInBytes()
	{
		return GetAvailableSpaceInBytes (Application.persistentDataPath);
	}

	public static decimal GetAvailableSpaceInMegabytes(string pathOnDrive)
	{
		return GetAvailableSpaceInBytes (pathOnDrive) / 1024M / 1024M;
	}

	/// <summary>
	/// Picks the drive whose name is the longest prefix of the path. When names tie, the later
	/// drive wins. Returns 0 if no drive matches.
	/// </summary>
	public static decimal GetAvailableSpaceInBytes(string pathOnDrive)
	{
		int lastLength = 0;
		decimal availableSpace = 0;

		// get a list of all the drives on this system
		foreach (DriveInfo drive in GetDrives())
		{
			// if the search path starts with the drive name AND is it a longer
			// (more verbose) name
			if (pathOnDrive.StartsWith(drive.Name) && drive.Name.Length >= lastLength)
			{
				// save the longest name length
				lastLength = drive.Name.Length;

				// Uses Android's StatFs, so this only works on an Android device.
				var driveStatPath = new AndroidJavaObject("android.os.StatFs", drive.Name);
				int availableBlocks = driveStatPath.Call<int>("getAvailableBlocks");
				int blockSize = driveStatPath.Call<int>("getBlockSize");
				// Multiplied as decimal, so large volumes cannot overflow int. For example, 1,280
				// blocks of 4,096 bytes give 5,242,880 bytes, which is 5 MB.
				availableSpace = (decimal)availableBlocks * (decimal)blockSize;
			}
		}

		return availableSpace;

	}

	public static decimal GetAvailableSpaceInBytes(DriveInfo drive)
	{
		return GetAvailableSpaceInBytes(drive.Name);
	}

	public static DriveInfo[] GetDrives()
	{
		return DriveInfo.GetDrives ();
	}
}
