/*
 * Event payload carrying a video ID and its RECXVideoType to handlers.
 */
using System;

public class VideoWillUploadEventArgs : EventArgs {
	public string videoID;
	public RECXVideoType videoType;
}
