/*
 * Event payload holding a header byte buffer and length, starting null and zero.
 */
using System;

public class StartEventArgs : EventArgs {
	public byte[] headerBuffer;
	public int dataLength;

	public StartEventArgs()
	{
		headerBuffer = null;
		dataLength = 0;
	}
}
