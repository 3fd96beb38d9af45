/*
 * Event payload holding a header byte buffer and length, starting null and zero.
 */
using System;

public class StopEventArgs : EventArgs {
	public byte[] headerBuffer;
	public int dataLength;

	public StopEventArgs()
	{
		headerBuffer = null;
		dataLength = 0;
	}
}
