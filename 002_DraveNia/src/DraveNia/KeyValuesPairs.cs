/*
 * Keeps an ordered list of key and values pairs as a SQL Server user-defined type. Add appends a
 * new key or extends the values of an existing one, lookups go by index or by key, and ToArray
 * turns the list into soap objects. Create gives an empty, non-null instance; Write and Read carry
 * the null flag, a count and each pair in its own layout.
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
	public struct KeyValuesPairs : INullable, IBinarySerialize
	{
		Collection<KeyValuesPair> _items;
		bool _isNull;

		public SqlInt32 count { get { return _items == null ? 0 : _items.Count; } }

		public bool IsNull { get { return _isNull; } }

		public static KeyValuesPairs Null { get { KeyValuesPairs value = new KeyValuesPairs(); value._isNull = true; return value; } }

		[SqlMethod(IsMutator = true)]
		public void Add(string key, string values)
		{
			// The collection is created on the first Add when the value has none yet, as a value
			// made with new KeyValuesPairs() has not.
			if (_items == null) { _items = new Collection<KeyValuesPair>(); }
			// IndexOfKey compares keys exactly and returns -1 when the key is absent, including on
			// an empty list.
			int i = IndexOfKey(key).Value;
			if (i < 0)
			{
				KeyValuesPair item = new KeyValuesPair();
				item.key = key;
				item.values = values;
				_items.Add(item);
			}
			else
			{
				// For a key already present the pair goes through its soap form: its values array
				// is copied into a list, the new value appended, and the pair rebuilt and stored
				// back at the same index, so the order of keys is kept.
				KeyValuesPairSoap pair = _items[i].ToArray();
				System.Collections.Generic.List<string> array = new System.Collections.Generic.List<string>(pair.values);
				array.Add(values);
				pair.values = array.ToArray();
				_items[i] = KeyValuesPair.FromArray(pair);
			}
		}

		public SqlInt32 IndexOfKey(SqlString key)
		{
			// Bounded by count, which is 0 when no list exists, so an instance without a list
			// returns -1 without touching _items.
			for (int i = 0; i < count; i++)
			{
				KeyValuesPair item = _items[i];
				if (item.key == key.Value) { return i; }
			}
			return -1;
		}

		public KeyValuesPair ItemByIndex(SqlInt32 index)
		{
			if (index.Value < 0 || index.Value >= count) { throw new Exception("Index out of range!"); }
			return _items[index.Value];
		}

		public KeyValuesPair ItemByKey(SqlString key)
		{
			// Returns the first pair with that key, or KeyValuesPair.Null when none matches.
			foreach (KeyValuesPair item in _items)
			{
				if (item.key == key.Value) { return item; }
			}
			return KeyValuesPair.Null;
		}

		[SqlMethod(IsMutator = true)]
		public void RemoveAt(SqlInt32 index)
		{
			if (index.Value < 0 || index.Value >= count) { throw new Exception("Index out of range!"); }
			_items.RemoveAt(index.Value);
		}

		public KeyValuesPairSoap[] ToArray()
		{
			// The null instance and an instance without a list both give an empty array, not null.
			if (_isNull || _items == null) { return new KeyValuesPairSoap[0]; }
			System.Collections.Generic.List<KeyValuesPairSoap> result = new System.Collections.Generic.List<KeyValuesPairSoap>();
			foreach (KeyValuesPair item in _items)
			{
				result.Add(item.ToArray());
			}
			return result.ToArray();
		}

		public override string ToString()
		{
			if (_isNull || _items == null) { return "NULL"; }
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			// Pairs are written as key, colon, values, with "; " only between pairs and not after
			// the last.
			int c = 1;
			foreach (KeyValuesPair item in _items)
			{
				builder.Append(item.key);
				builder.Append(":");
				builder.Append(item.values);
				if (c < _items.Count) { builder.Append("; "); }
				c++;
			}
			return builder.ToString();
		}

		public static KeyValuesPairs Create()
		{
			return new KeyValuesPairs() { _isNull = false, _items = new Collection<KeyValuesPair>() };
		}

		[SqlMethod(OnNullCall=false)]
		public static KeyValuesPairs Parse(SqlString value)
		{
			throw new Exception("Parse method is not implemented!");
		}

		public void Read(System.IO.BinaryReader reader)
		{
			_isNull = reader.ReadBoolean();
			if (!_isNull)
			{
				int count = reader.ReadInt32();
				// An empty list reads back empty, so ItemByKey can go through it.
				_items = new Collection<KeyValuesPair>();
				for (int i = 0; i < count; i++)
				{
					KeyValuesPair item = new KeyValuesPair();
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
				int count = _items == null ? 0 : _items.Count;
				writer.Write(count);
				if (_items != null)
				{
					foreach (KeyValuesPair item in _items)
					{
						item.Write(writer);
					}
				}
			}
		}
	}
}
