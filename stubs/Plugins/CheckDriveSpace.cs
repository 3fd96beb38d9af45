// Stand-in for CheckDriveSpace, the native helper that reports free storage.
using System.IO;

public static class CheckDriveSpace
{
	/// <summary>Free bytes on the drive that holds the path.</summary>
	public static double getAvailableSpaceInBytes(string path)
	{
		return new DriveInfo(Path.GetFullPath(path)).AvailableFreeSpace;
	}
}
