/*
 * Defines two SQL Server CLR user-defined types that carry small records between SQL and code.
 * KeyValuesPair holds a key with a list of strings. It converts to and from the text form
 * "key:v1,v2" through Parse and ToString, and to and from a KeyValuesPairSoap object through
 * ToArray and FromArray. StatusSimple is filled from a StatusSimpleSoap object and exposes its id,
 * code and name read-only. In each type, Read must consume fields in the same order Write emits
 * them.
 */
using System;
using System.IO;
using System.Data.SqlTypes;
using System.Text;
using System.Collections.Generic;

using Microsoft.SqlServer.Server;

using VelmeFen.EvverexAdministratorService;

[Serializable]
[SqlUserDefinedType(Format.UserDefined, IsByteOrdered=true, MaxByteSize=-1)]
public struct KeyValuesPair : INullable, IBinarySerialize
{
	/// <summary>
	/// Kept as a list, but the values property joins it with commas and splits on commas, so
	/// setting "a,b" stores two elements, "a" and "b".
	/// </summary>
	private List<string> _values;
	private string _key;
    private bool _isNull;

    public SqlString key
    {
        get { return _key; }
        set { _key = value.Value; }
    }

	public SqlString values
	{
		get { return String.Join(",", _values.ToArray()); }
		set { _values = new List<string>(value.Value.Split(',')); }
	}
	
    public bool IsNull
    {
        get { return _isNull; }
    }

    public static KeyValuesPair Null
    {
        get 
        {
            KeyValuesPair pair = new KeyValuesPair();
            pair._isNull = true;
            return pair;
        }
    }

	public KeyValuesPairSoap ToArray()
    {
		KeyValuesPairSoap soapObj = new KeyValuesPairSoap();
		soapObj.key = _key;
		soapObj.values = _values.ToArray();
        return soapObj;
    }

	public static KeyValuesPair FromArray(KeyValuesPairSoap value)
    {
		KeyValuesPair pair = new KeyValuesPair();
		pair._key = value.key;
		// The list constructor copies the SOAP array, so later changes to the list do not touch
		// that array.
		pair._values = new List<string>(value.values);
		pair._isNull = false;
		return pair;
    }

    public override string ToString()
    {
		if (_isNull)
			return "NULL";

		StringBuilder builder = new StringBuilder();
		// Going through the key and values properties gives "k:a,b", which Parse turns back into
		// key "k" and values "a" and "b".
		builder.Append(key);
		builder.Append(":");
		builder.Append(values);
		return builder.ToString();
    }

    /// <summary>
    /// Method is called when SqlString is cast as KeyValuesPair
    /// </summary>
    public static KeyValuesPair Parse(SqlString value)
    {
        if (value.IsNull)
            return Null;

        if (value.Value.Length == 0)
            return Null;

        // A limit of two parts keeps any later colons in the values, so "k:a:b,c" gives key "k"
        // and values "a:b" and "c".
        string[] parts = value.Value.Split(new char[] { ':' }, 2);
        if (parts.Length < 2)
            throw new Exception("Invalid string value of KeyValuesPair! Must be in key:values format.");

		// For "k:" this yields one empty value.
		string[] values = parts[1].Split(new char[] { ',' });
		if (values.Length == 0)
			throw new Exception("Invalid values of KeyValuesPair! Must be in value1,value2,value3,...valueN format.");

		KeyValuesPair pair = new KeyValuesPair();
		pair._key = parts[0];
		pair._values = new List<string>(values);
		pair._isNull = false;

		return pair;
    }

	public void Read(BinaryReader reader)
    {
        // Mirrors Write: null flag, then key, count and each value.
        _isNull = reader.ReadBoolean();
        if (!_isNull)
		{
			_key = reader.ReadString();
			_values = new List<string>();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
        		_values.Add(reader.ReadString());
		}
    }

	public void Write(BinaryWriter writer)
    {
        writer.Write(_isNull);
        if (!_isNull)
		{
            writer.Write(_key);
			// The count goes before the strings so Read knows how many to take.
			writer.Write(_values.Count);
			foreach (string value in _values)
            	writer.Write(value);
		}
    }
}

[Serializable]
[SqlUserDefinedType(Format.UserDefined, IsByteOrdered=true, MaxByteSize=-1)]
public struct StatusSimple : INullable, IBinarySerialize
{
	private int _id;
	private SqlString _code;
	private SqlString _name;
	private bool _isNull;

	public SqlInt32 id
	{
		get { return _id; }
	}

	public SqlString code
	{
		get { return _code; }
	}

	public SqlString name
	{
		get { return _name; }
	}

	public bool IsNull
	{
		get { return _isNull; }
	}

	public StatusSimple(StatusSimpleSoap value)
    {
		// The record counts as null when it is missing or when id, code and name are all missing;
		// any one present makes it a real record.
		_isNull = value == null || (value.id == null && value.code == null && value.name == null);
		
		if (_isNull)
		{
			// -1 stands for the absent id of a null record.
			_id = -1;
			_code = (string)null;
			_name = (string)null;
		}
		else
		{
			// The SOAP id is text and is parsed here, so a missing or non-numeric id makes
			// Int32.Parse throw.
			_id = Int32.Parse(value.id);
			_code = value.code;
			_name = value.name;
		}
	}

    public static StatusSimple Null
    {
        get 
        {
            StatusSimple status = new StatusSimple();
            status._isNull = true;
            return status;
        }
    }

    public override string ToString()
    {
		// For example, id 5, code "A" and name "Active" give "5:A:Active".
		if (_isNull)
			return "NULL";
		else
			return String.Format("{0}:{1}:{2}", _id, _code.IsNull ? String.Empty : _code.Value, _name.IsNull ? String.Empty : _name.Value);
    }

    [SqlMethod(OnNullCall = false)]
    public static StatusSimple Parse(SqlString value)
    { 
		throw new Exception("Parse method is not implemented!");
    }

	public void Read(BinaryReader reader)
	{
		// Same order as Write, with the null flag last. A code or name written as empty comes back
		// as an empty string, not as null.
		_id = reader.ReadInt32();
		_code = reader.ReadString();
		_name = reader.ReadString();
		_isNull = reader.ReadBoolean();
	}

	public void Write(BinaryWriter writer)
	{
		writer.Write(_id);
		// A missing code or name, as in Null, is written as an empty string.
		writer.Write(_code.IsNull ? String.Empty : _code.Value);
		writer.Write(_name.IsNull ? String.Empty : _name.Value);
		writer.Write(_isNull);
	}
}
