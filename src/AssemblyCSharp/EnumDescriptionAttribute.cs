/*
 * Lets enum members carry a text description through an attribute and reads it back by reflection.
 * It can read one value's description, or the descriptions of all members of an enum type that
 * carries the marker attribute.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Collections.ObjectModel;

namespace AssemblyCSharp
{
	// 説明を登録するための属性
	public class EnumDescriptionAttribute : Attribute
	{
		// コンストラクタ
		public EnumDescriptionAttribute(string desc)
		{
			DescContent = desc;
		}
		
		// プロパティ
		public string DescContent { get; set; }
	}

	// 「一筆書きをするか？」の定義
	public class EnumDescriptionPrinterAttribute : Attribute
	{
	}

	// 拡張メソッドのクラス
	public static class EnumExtensions
	{
		// Description を取り出すクエリ
		public static string GetStringRepresentation(this Enum value)
		{
			// 型情報から該当する定義のメタデータを取り出す
			Type type = value.GetType();
			// ToString gives the member name, which GetField resolves to the declaring public
			// static field.
			FieldInfo field = type.GetField(value.ToString());
			EnumDescriptionAttribute[] attributes =  field.GetCustomAttributes(typeof(EnumDescriptionAttribute), false) as EnumDescriptionAttribute[];
			// Only the first matching attribute is used; a member without one yields null.
			return attributes.Length > 0 ? attributes[0].DescContent : null;
		}
		
		// Description を一筆書きして取り出すクエリ
		public static ReadOnlyCollection<string> Descriptions<T>()
		{
			Type type = typeof(T);
			// Returns null unless T is an enum marked with EnumDescriptionPrinterAttribute.
			if (type.IsEnum && type.GetCustomAttributes(typeof(EnumDescriptionPrinterAttribute), false).Length > 0)
			{
				List<string> list = new List<string>();
				// Values come in the order Enum.GetValues returns, which follows the underlying
				// values rather than declaration order.
				foreach (object o in Enum.GetValues(type))
				{
					FieldInfo field = type.GetField(o.ToString());
					EnumDescriptionAttribute[] attributes = field.GetCustomAttributes(typeof(EnumDescriptionAttribute), false) as EnumDescriptionAttribute[];
					// Members without a description are skipped, so the list can be shorter than
					// the member count.
					if (attributes.Length > 0)
					{
						list.Add(attributes[0].DescContent);
					}
				}
				return list.AsReadOnly();
			}
			return null;
		}
	}
}
