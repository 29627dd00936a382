/*
 * Holds a list of attribute references as a SQL Server user-defined type, filled from an array of
 * soap objects or from its binary form. Item looks a reference up by code and ToString lists the
 * codes. The binary layout is the null flag, an item count, then each item's own layout as
 * AttributerefSimple writes it.
 */
using System;
using System.Data.SqlTypes;
using Microsoft.SqlServer.Server;
using System.Collections.ObjectModel;
using VelmeFen.EvverexAdministratorService;

namespace DraveNia
{
	[Serializable()]
	[SqlUserDefinedType(Format.UserDefined, IsByteOrdered = true, MaxByteSize = -1)]
	public struct AttributerefsSimple : INullable, IBinarySerialize
	{
		Collection<AttributerefSimple> _items;
		bool _isNull;

		/// <summary>
		/// Reads 0 when the list was never created, as on the Null instance.
		/// </summary>
		public SqlInt32 count { get { return _items == null ? 0 : _items.Count; } }

		public bool IsNull { get { return _isNull; } }

		public static AttributerefsSimple Null { get { AttributerefsSimple value = new AttributerefsSimple(); value._isNull = true; return value; } }

		public AttributerefsSimple(AttributerefSimpleSoap[] value)
		{
			_isNull = value == null;
			if (_isNull)
			{
				_items = null;
			}
			else
			{
				_items = new Collection<AttributerefSimple>();
				foreach (AttributerefSimpleSoap item in value)
				{
					_items.Add(new AttributerefSimple(item));
				}
			}
		}

		public AttributerefSimple Item(string code)
		{
			// Linear scan that returns the first item whose code matches; an item with a null code
			// compares as unknown and never matches. When nothing matches, AttributerefSimple.Null
			// comes back instead of an exception.
			foreach (AttributerefSimple item in _items)
			{
				if (item.code == code) { return item; }
			}
			return AttributerefSimple.Null;
		}

		public override string ToString()
		{
			if (_isNull) { return "NULL"; }
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			// c counts the items so the separator goes only between them: codes A, B, C give "A;
			// B; C".
			int c = 1;
			foreach (AttributerefSimple item in _items)
			{
				builder.Append(item.code);
				if (c < _items.Count) { builder.Append("; "); }
				c++;
			}
			return builder.ToString();
		}

		[SqlMethod(OnNullCall=false)]
		public static AttributerefsSimple Parse(SqlString value)
		{
			throw new Exception("Parse method is not implemented!");
		}

		public void Read(System.IO.BinaryReader reader)
		{
			_isNull = reader.ReadBoolean();
			if (!_isNull)
			{
				int count = reader.ReadInt32();
				// A list with no references reads back empty, so Item and ToString can go through
				// it.
				_items = new Collection<AttributerefSimple>();
				for (int i = 0; i < count; i++)
				{
					AttributerefSimple item = new AttributerefSimple();
					item.Read(reader);
					_items.Add(item);
				}
			}
		}

		public void Write(System.IO.BinaryWriter writer)
		{
			writer.Write(_isNull);
			if (!_isNull)
			{
				// A missing list is written as count 0, so Read rebuilds it as an empty list.
				int count = _items == null ? 0 : _items.Count;
				writer.Write(count);
				if (_items != null)
				{
					foreach (AttributerefSimple item in _items)
					{
						item.Write(writer);
					}
				}
			}
		}
	}
}
