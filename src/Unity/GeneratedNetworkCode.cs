/*
 * Reads and writes CharacterData on a UNET stream. The reader must take the fields in exactly the
 * writer's order: six packed integers, a float, two booleans and two strings. If the orders
 * differ, every later field is misread.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace Unity
{
	public class GeneratedNetworkCode
	{
		public static MelmeRa.THStrike.CharacterData _ReadCharacterData_None(NetworkReader reader)
	{
		return new MelmeRa.THStrike.CharacterData
		{
			ID = (int)reader.ReadPackedUInt32(),
			luck = (int)reader.ReadPackedUInt32(),
			level = (int)reader.ReadPackedUInt32(),
			exp = (int)reader.ReadPackedUInt32(),
			addLife = (int)reader.ReadPackedUInt32(),
			addAttack = (int)reader.ReadPackedUInt32(),
			addSpeed = reader.ReadSingle(),
			lockFlag = reader.ReadBoolean(),
			likeFlag = reader.ReadBoolean(),
			GUID = reader.ReadString(),
			dateTime = reader.ReadString()
		};
	}

	/// <summary>
	/// Integers are cast to uint for packed encoding. A negative value wraps to a large unsigned
	/// number, which costs more bytes on the stream, and the reader's int cast restores the
	/// original value.
	/// </summary>
	public static void _WriteCharacterData_None(NetworkWriter writer, MelmeRa.THStrike.CharacterData value)
	{
		writer.WritePackedUInt32((uint)value.ID);
			writer.WritePackedUInt32((uint)value.luck);
			writer.WritePackedUInt32((uint)value.level);
			writer.WritePackedUInt32((uint)value.exp);
			writer.WritePackedUInt32((uint)value.addLife);
			writer.WritePackedUInt32((uint)value.addAttack);
			writer.Write(value.addSpeed);
			writer.Write(value.lockFlag);
			writer.Write(value.likeFlag);
			writer.Write(value.GUID);
			writer.Write(value.dateTime);
		}
	}
}
