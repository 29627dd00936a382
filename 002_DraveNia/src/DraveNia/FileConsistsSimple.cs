/*
 * Holds a list of file-consist entries as a SQL Server user-defined type, filled from an array of
 * soap objects or from its binary form, and read by position through Item. The binary layout is
 * the null flag, an item count, then each FileConsistSimple in its own layout.
 */
using System;
using System.Data.SqlTypes;
using Microsoft.SqlServer.Server;
using System.Collections.ObjectModel;
using VelmeFen.EvverexAdministratorService;

namespace DraveNia
{
	[Serializable()]
	[SqlUserDefinedType(Format.UserDefined, IsByteOrdered = true, MaxByteSize=-1)]
	public struct FileConsistsSimple : INullable, IBinarySerialize
	{
		Collection<FileConsistSimple> _items;
		bool _isNull;

		/// <summary>
		/// Reads 0 when no list exists, which also makes Item reject every index on the Null
		/// instance.
		/// </summary>
		public SqlInt32 count { get { return _items == null ? 0 : _items.Count; } }

		public bool IsNull { get { return _isNull; } }

		public static FileConsistsSimple Null { get { FileConsistsSimple value = new FileConsistsSimple(); value._isNull = true; return value; } }

		public FileConsistsSimple(FileConsistSimpleSoap[] value)
		{
			_isNull = value == null;
			if (_isNull)
			{
				_items = null;
			}
			else
			{
				_items = new Collection<FileConsistSimple>();
				foreach (FileConsistSimpleSoap item in value)
				{
					_items.Add(new FileConsistSimple(item));
				}
			}
		}

		public FileConsistSimple Item(int index)
		{
			// Valid indexes run from 0 to count - 1: with two items, index 2 throws.
			if (index < 0 || index >= count) { throw new Exception("Index out of range!"); }
			return _items[index];
		}

		public override string ToString()
		{
			if (_isNull) { return "NULL"; }
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			// Each name is followed by "; ", so names a and b give "a; b; " with a trailing
			// separator.
			foreach (FileConsistSimple item in _items)
			{
				builder.Append(item.name);
				builder.Append("; ");
			}
			return builder.ToString();
		}

		[SqlMethod(OnNullCall=false)]
		public static FileConsistsSimple Parse(SqlString value)
		{
			throw new Exception("Parse method is not implemented!");
		}

		public void Read(System.IO.BinaryReader reader)
		{
			_isNull = reader.ReadBoolean();
			if (!_isNull)
			{
				int count = reader.ReadInt32();
				// An empty list reads back empty, so ToString can go through it.
				_items = new Collection<FileConsistSimple>();
				for (int i = 0; i < count; i++)
				{
					FileConsistSimple item = new FileConsistSimple();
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
				// A missing list is written as count 0 so that Read can rebuild an empty one.
				int count = _items == null ? 0 : _items.Count;
				writer.Write(count);
				if (_items != null)
				{
					foreach (FileConsistSimple item in _items)
					{
						item.Write(writer);
					}
				}
			}
		}
	}
}
