/*
 * Event payload carrying a video ID, its RECXVideoType and a success flag.
 */
using System;

public class VideoFinishedUploadEventArgs : EventArgs {
	public string videoID;
	public RECXVideoType videoType;
	public bool success;
}
