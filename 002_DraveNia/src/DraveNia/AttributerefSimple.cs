/*
 * Wraps an attribute reference, a code string plus a Value, as a SQL Server user-defined type
 * built from an AttributerefSimpleSoap or read back from its binary form. A null instance is
 * marked only by _isNull and keeps no code or values; Write emits that flag first, and Read must
 * consume the same fields in the same order.
 */
using System;
using System.Data.SqlTypes;
using Microsoft.SqlServer.Server;
using VelmeFen.EvverexAdministratorService;

namespace DraveNia
{
	[Serializable()]
	[SqlUserDefinedType(Format.UserDefined, IsByteOrdered = true, MaxByteSize = -1)]
	public struct AttributerefSimple : INullable, IBinarySerialize
	{
		string _code;
		Value _value;
		bool _isNull;

		public SqlString code { get { return _code; } }
		public Value value { get { return _value; } }

		public bool IsNull { get { return _isNull; } }

		public static AttributerefSimple Null { get { AttributerefSimple value = new AttributerefSimple(); value._isNull = true; return value; } }

		public AttributerefSimple(AttributerefSimpleSoap value)
		{
			// A null soap object yields a null instance whose value is Value.Null, so its count
			// reads 0.
			_isNull = value == null;
			if (_isNull)
			{
				_code = null;
				_value = Value.Null;
			}
			else
			{
				_code = value.code;
				_value = new Value(value.values);
			}
		}

		public override string ToString()
		{
			if (_isNull) { return "NULL"; }
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			// Example: code "A" with no values gives "A:Empty", with one value "x" gives "A:x",
			// and with three values gives "A:Count = 3" from Value.ToString.
			if (_value.count == 0) { builder.Append(String.Format("{0}:Empty", _code)); }
			else if (_value.count == 1) { builder.Append(String.Format("{0}:{1}", _code, _value.AsString(0))); }
			else { builder.Append(String.Format("{0}:{1}", _code, _value.ToString())); }
			return builder.ToString();
		}

		[SqlMethod(OnNullCall=false)]
		public static AttributerefSimple Parse(SqlString value)
		{
			throw new Exception("Parse method is not implemented!");
		}

		public void Read(System.IO.BinaryReader reader)
		{
			_isNull = reader.ReadBoolean();
			if (!_isNull)
			{
				_code = reader.ReadString();
				_value = new Value();
				_value.Read(reader);
			}
		}

		public void Write(System.IO.BinaryWriter writer)
		{
			writer.Write(_isNull);
			if (!_isNull)
			{
				writer.Write(_code);
				_value.Write(writer);
			}
		}
	}
}
