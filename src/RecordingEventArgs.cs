/*
 * Carries a data buffer, its length and spectrum values; all start empty.
 */
using System;

public class RecordingEventArgs : EventArgs {
	public byte[] dataBuffer;
	public int dataLength;
	public float[] spectrums;

	public RecordingEventArgs()
	{
		dataBuffer = null;
		dataLength = 0;
		spectrums = null;
	}
}
