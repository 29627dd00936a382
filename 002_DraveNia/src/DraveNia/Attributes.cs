/*
 * Keeps a list of attribute codes as a SQL Server user-defined type whose text form is a
 * comma-separated list. Parse splits that text, the mutator methods edit the list in place, and
 * Write and Read carry it as a null flag, a count and each code string. Add refuses duplicates,
 * while Parse keeps whatever the split yields.
 */
using System;
using System.Data.SqlTypes;
using Microsoft.SqlServer.Server;
using System.Collections.Generic;
using VelmeFen.EvverexAdministratorService;

namespace DraveNia
{
	[Serializable()]
	[SqlUserDefinedType(Format.UserDefined, IsByteOrdered = true, MaxByteSize = -1)]
	public struct Attributes : INullable, IBinarySerialize
	{
		List<string> _codes;
		bool _isNull;

		public bool IsNull { get { return _isNull; } }

		public static Attributes Null { get { Attributes value = new Attributes(); value._isNull = true; return value; } }

		public string[] ToArray()
		{
			// The null instance gives an empty array rather than null.
			if (_isNull || _codes == null) { return new string[0]; } else { return _codes.ToArray(); }
		}

		public override string ToString()
		{
			if (_isNull || _codes == null) { return "NULL"; }
			else
			{
				// Codes "a" and "b" give "a,b"; an empty list gives an empty string, unlike the
				// "NULL" of the null instance.
				if (_codes.Count > 0) { return String.Join(",", _codes.ToArray()); }
				else { return ""; }
			}
		}

		[SqlMethod(IsMutator = true)]
		public void Add(SqlString value)
		{
			// Matching is ordinal and case-sensitive, so "A" and "a" are both kept.
			if (!_codes.Contains(value.Value))
			{
				_codes.Add(value.Value);
			}
		}

		[SqlMethod(IsMutator = true)]
		public void Clear()
		{
			_codes.Clear();
		}

		public SqlInt32 IndexOf(SqlString value)
		{
			return _codes.IndexOf(value.Value);
		}

		public SqlBoolean Contains(SqlString value)
		{
			return _codes.Contains(value.Value);
		}

		[SqlMethod(IsMutator = true)]
		public void Remove(SqlString value)
		{
			// Only the first occurrence is removed; a missing code throws instead of being
			// ignored.
			int i = _codes.IndexOf(value.Value);
			if (i < 0) { throw new Exception(String.Format("Value '{0}' not found in attributes!", value.Value)); }
			_codes.RemoveAt(i);
		}

		[SqlMethod(IsMutator = true)]
		public void RemoveAt(SqlInt32 index)
		{
			_codes.RemoveAt(index.Value);
		}

		public static Attributes Create(SqlString value)
		{
			return Attributes.Parse(value);
		}

		public static Attributes Parse(SqlString value)
		{
			// Null, empty text or the word NULL in any case give the null instance, which is also
			// what ToString prints back for it.
			if (value.IsNull || String.IsNullOrEmpty(value.Value)
				|| value.Value.Length == 0 || String.Equals(value.Value, "NULL",
				StringComparison.OrdinalIgnoreCase)) { return Attributes.Null; }
			
			Attributes result = new Attributes();
			// Every comma splits, so "a,b,,a" gives four codes, among them an empty one and a
			// repeated "a".
			result._codes = new List<string>(value.Value.Split(new char[] { ',' }));
			result._isNull = false;
			return result;
		}

		public void Read(System.IO.BinaryReader reader)
		{
			_isNull = reader.ReadBoolean();
			if (!_isNull)
			{
				int count = reader.ReadInt32();
				// An empty list reads back empty, so Add and the other members can go on with it.
				_codes = new List<string>();
				for (int i = 0; i < count; i++)
				{
					_codes.Add(reader.ReadString());
				}
			}
		}

		public void Write(System.IO.BinaryWriter writer)
		{
			writer.Write(_isNull);
			if (!_isNull)
			{
				int count = _codes == null ? 0 : _codes.Count;
				writer.Write(count);
				if (_codes != null)
				{
					foreach (string code in _codes)
					{
						writer.Write(code);
					}
				}
			}
		}
	}
}
