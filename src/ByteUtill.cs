using System;
using UnityEngine;

/// <summary>
/// バイト列変換ユーティリティ
/// </summary>
public static class ByteUtill
{
	/// <summary>
	/// Vector3 を x, y, z の順に float 3つ (12 byte, マシンのバイト順) にする
	/// </summary>
	public static byte[] VectorToByte(Vector3 vector)
	{
		byte[] bytes = new byte[12];
		Buffer.BlockCopy(BitConverter.GetBytes(vector.x), 0, bytes, 0, 4);
		Buffer.BlockCopy(BitConverter.GetBytes(vector.y), 0, bytes, 4, 4);
		Buffer.BlockCopy(BitConverter.GetBytes(vector.z), 0, bytes, 8, 4);
		return bytes;
	}
}
