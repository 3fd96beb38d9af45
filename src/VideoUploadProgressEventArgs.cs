/*
 * Event payload carrying a video ID, its RECXVideoType and a progress value.
 */
using System;

public class VideoUploadProgressEventArgs : EventArgs {
	public string videoID;
	public RECXVideoType videoType;
	public float progress;
}
