/*
 * Reads and writes prize positions in a binary layout: each record is an ID stored as an int32
 * byte count and its UTF-8 bytes, followed by six floats for position x, y, z and then rotation x,
 * y, z. Lists carry an int32 count before their records. Read consumes fields in exactly the order
 * Write emits them, so the two must change together.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;


public class PrizePosition {

	public string m_ID;
	public float m_pos_x;
	public float m_pos_y;
	public float m_pos_z;
	public float m_rot_x;
	public float m_rot_y;
	public float m_rot_z;

    /// <summary>
    /// An ID of "A1" takes 4 + 2 bytes and the six floats 24 more, 30 bytes in all.
    /// </summary>
    public static void Write(BinaryWriter a_BinaryWriter, PrizePosition a_value)
	{
		PrizePosition.WriteString(a_BinaryWriter, a_value.m_ID);
		a_BinaryWriter.Write(a_value.m_pos_x);
		a_BinaryWriter.Write(a_value.m_pos_y);
		a_BinaryWriter.Write(a_value.m_pos_z);
		a_BinaryWriter.Write(a_value.m_rot_x);
		a_BinaryWriter.Write(a_value.m_rot_y);
		a_BinaryWriter.Write(a_value.m_rot_z);
	}

    public static void Write(BinaryWriter a_BinaryWriter, List<PrizePosition> a_value)
	{
		// A null list is written as count 0 and so reads back as an empty list, not null.
		if (a_value == null)
		{
			a_BinaryWriter.Write(0);
			return;
		}
		int i;
		int t_Count = a_value.Count;
		a_BinaryWriter.Write(a_value.Count);
		for (i = 0; i < t_Count; i++)
		{
			PrizePosition.Write(a_BinaryWriter, a_value[i]);
		}
	}

    public static void Read(BinaryReader a_BinaryReader, out PrizePosition a_value)
	{
        PrizePosition t_value = new PrizePosition();
		PrizePosition.ReadString(a_BinaryReader, out t_value.m_ID);
		t_value.m_pos_x = a_BinaryReader.ReadSingle();
		t_value.m_pos_y = a_BinaryReader.ReadSingle();
		t_value.m_pos_z = a_BinaryReader.ReadSingle();
		t_value.m_rot_x = a_BinaryReader.ReadSingle();
		t_value.m_rot_y = a_BinaryReader.ReadSingle();
		t_value.m_rot_z = a_BinaryReader.ReadSingle();
		a_value = t_value;
	}

    public static void Read(BinaryReader a_BinaryReader, out List<PrizePosition> a_value)
	{
		int i;
		// A count of zero or less reads no records and yields an empty list.
		int t_Count = a_BinaryReader.ReadInt32();
        List<PrizePosition> t_value = new List<PrizePosition>();

		for (i = 0; i < t_Count; i++)
		{
			PrizePosition t_item;
			PrizePosition.Read(a_BinaryReader, out t_item);
			t_value.Add(t_item);
		}
		a_value = t_value;
	}

	public static void WriteString(BinaryWriter a_BinaryWriter, string a_value)
	{
		byte[] t_bytes = System.Text.Encoding.UTF8.GetBytes(a_value);
		a_BinaryWriter.Write(t_bytes.Length);
		a_BinaryWriter.Write(t_bytes);
	}

	public static void ReadString(BinaryReader a_BinaryReader, out string a_value)
	{
		// Reads exactly the byte count that WriteString wrote before the text.
		int _BinaryCount = a_BinaryReader.ReadInt32();
		a_value = System.Text.Encoding.UTF8.GetString(a_BinaryReader.ReadBytes(_BinaryCount));
	}
}
