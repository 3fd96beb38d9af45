/*
 * Holds one snapshot of a crane arm's pose as 23 plain floats and converts it to and from a binary
 * stream. Write emits the fields in a fixed order and Read consumes them in the same order, so
 * together the two methods define the record layout. Adding, removing or reordering a field in one
 * method but not the other shifts every later value into the wrong field. Each float is a 4-byte
 * single, so one record takes 92 bytes.
 */
using System.IO;
using UnityEngine;

public class ArmPosition{
	//アームの土台座標
	public float m_arm_pos_x;
	public float m_arm_pos_y;
	public float m_arm_pos_z;
	//アーム軸の土台座標
	public float m_joint_pos_x;
	public float m_joint_pos_y;
	public float m_joint_pos_z;

	//アームの開き具合
	public float m_open;
	//アームの左足クォータニオン
	public float m_l_rot_x;
	public float m_l_rot_y;
	public float m_l_rot_z;
	//アームの右足クォータニオン
	public float m_r_rot_x;
	public float m_r_rot_y;
	public float m_r_rot_z;
	//アームのX軸かけのオブジェ座標
	public float m_lane_x_pos_x;
	public float m_lane_x_pos_y;
	public float m_lane_x_pos_z;
	//アームのZ軸かけのオブジェ座標
	public float m_lane_z_pos_x;
	public float m_lane_z_pos_y;
	public float m_lane_z_pos_z;
	//棒のオブジェ座標
	public float m_rod_pos_x;
	public float m_rod_pos_y;
	public float m_rod_pos_z;
	//棒の伸び具合
	public float m_rod_scale_y;


	/// <summary>
	/// Fields go out in declaration order. A null a_value throws on the first field access, before
	/// any byte is written; on success the writer's position advances by 92 bytes.
	/// </summary>
	static public void Write(BinaryWriter a_BinaryWriter,ArmPosition a_value){
		a_BinaryWriter.Write(a_value.m_arm_pos_x);
		a_BinaryWriter.Write(a_value.m_arm_pos_y);
		a_BinaryWriter.Write(a_value.m_arm_pos_z);
		a_BinaryWriter.Write(a_value.m_joint_pos_x);
		a_BinaryWriter.Write(a_value.m_joint_pos_y);
		a_BinaryWriter.Write(a_value.m_joint_pos_z);
		a_BinaryWriter.Write(a_value.m_open);
		a_BinaryWriter.Write(a_value.m_l_rot_x);
		a_BinaryWriter.Write(a_value.m_l_rot_y);
		a_BinaryWriter.Write(a_value.m_l_rot_z);
		a_BinaryWriter.Write(a_value.m_r_rot_x);
		a_BinaryWriter.Write(a_value.m_r_rot_y);
		a_BinaryWriter.Write(a_value.m_r_rot_z);
		a_BinaryWriter.Write(a_value.m_lane_x_pos_x);
		a_BinaryWriter.Write(a_value.m_lane_x_pos_y);
		a_BinaryWriter.Write(a_value.m_lane_x_pos_z);
		a_BinaryWriter.Write(a_value.m_lane_z_pos_x);
		a_BinaryWriter.Write(a_value.m_lane_z_pos_y);
		a_BinaryWriter.Write(a_value.m_lane_z_pos_z);
		a_BinaryWriter.Write(a_value.m_rod_pos_x);
		a_BinaryWriter.Write(a_value.m_rod_pos_y);
		a_BinaryWriter.Write(a_value.m_rod_pos_z);
		a_BinaryWriter.Write(a_value.m_rod_scale_y);
	}

	/// <summary>
	/// This must mirror Write's order exactly. A stream that ends early makes ReadSingle throw
	/// EndOfStreamException, and a_value is only set after all 23 values have been read.
	/// </summary>
	static public void Read(BinaryReader a_BinaryReader,out ArmPosition a_value){
		ArmPosition t_value = new ArmPosition();
		t_value.m_arm_pos_x = a_BinaryReader.ReadSingle();
		t_value.m_arm_pos_y = a_BinaryReader.ReadSingle();
		t_value.m_arm_pos_z = a_BinaryReader.ReadSingle();
		t_value.m_joint_pos_x = a_BinaryReader.ReadSingle();
		t_value.m_joint_pos_y = a_BinaryReader.ReadSingle();
		t_value.m_joint_pos_z = a_BinaryReader.ReadSingle();
		t_value.m_open = a_BinaryReader.ReadSingle();
		t_value.m_l_rot_x = a_BinaryReader.ReadSingle();
		t_value.m_l_rot_y = a_BinaryReader.ReadSingle();
		t_value.m_l_rot_z = a_BinaryReader.ReadSingle();
		t_value.m_r_rot_x = a_BinaryReader.ReadSingle();
		t_value.m_r_rot_y = a_BinaryReader.ReadSingle();
		t_value.m_r_rot_z = a_BinaryReader.ReadSingle();
		t_value.m_lane_x_pos_x = a_BinaryReader.ReadSingle();
		t_value.m_lane_x_pos_y = a_BinaryReader.ReadSingle();
		t_value.m_lane_x_pos_z = a_BinaryReader.ReadSingle();
		t_value.m_lane_z_pos_x = a_BinaryReader.ReadSingle();
		t_value.m_lane_z_pos_y = a_BinaryReader.ReadSingle();
		t_value.m_lane_z_pos_z = a_BinaryReader.ReadSingle();
		t_value.m_rod_pos_x = a_BinaryReader.ReadSingle();
		t_value.m_rod_pos_y = a_BinaryReader.ReadSingle();
		t_value.m_rod_pos_z = a_BinaryReader.ReadSingle();
		t_value.m_rod_scale_y = a_BinaryReader.ReadSingle();
		a_value = t_value;
	}
}
