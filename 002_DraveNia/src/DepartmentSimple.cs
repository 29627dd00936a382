using System;
using System.Data.SqlTypes;
using Microsoft.SqlServer.Server;

/// <summary>
/// Same shape as GroupSimple: a null flag, id, code, name and three data strings, read and written
/// in declaration order.
/// </summary>
[Microsoft.SqlServer.Server.SqlUserDefinedType(Microsoft.SqlServer.Server.Format.UserDefined, IsByteOrdered = true, IsFixedLength = false, MaxByteSize = -1)]
[Serializable]
public struct DepartmentSimple : INullable, IBinarySerialize
{
    ///<Summary>
    /// internal inntial value
    ///<Summary>
    private int _id;
    private String _code;
    private String _name;
    private String _data_one;
    private String _data_two;
    private String _data_three;
    private bool _isNull;

    ///<Summary>
    /// public property. Return data about simple field.
    ///<Summary>
    public System.Data.SqlTypes.SqlInt32 id
    {
        get
        {
            // A null instance still reports a number here, either -1 or 0, so IsNull has to be
            // checked separately.
            return this._id;
        }
    }
    ///<Summary>
    /// public property. Return data about simple field.
    ///<Summary>
    public System.Data.SqlTypes.SqlString code
    {
        get
        {
            return this._code;
        }
    }
    ///<Summary>
    /// public property. Return data about simple field.
    ///<Summary>
    public System.Data.SqlTypes.SqlString name
    {
        get
        {
            return this._name;
        }
    }
    ///<Summary>
    /// public property. Return data about simple field.
    ///<Summary>
    public System.Data.SqlTypes.SqlString data_one
    {
        get
        {
            return this._data_one;
        }
    }
    ///<Summary>
    /// public property. Return data about simple field.
    ///<Summary>
    public System.Data.SqlTypes.SqlString data_two
    {
        get
        {
            return this._data_two;
        }
    }
    ///<Summary>
    /// public property. Return data about simple field.
    ///<Summary>
    public System.Data.SqlTypes.SqlString data_three
    {
        get
        {
            return this._data_three;
        }
    }
    ///<Summary>
    /// Return bool value when type is Null
    ///<Summary>
    public bool IsNull
    {
        get
        {
            return this._isNull;
        }
    }
    ///<Summary>
    /// Return Null type
    ///<Summary>
    public static DepartmentSimple Null
    {
        get
        {
            DepartmentSimple answer = new DepartmentSimple();
            // Only the flag is set. The id stays 0 rather than the constructor's -1.
            answer._isNull = true;
            return answer;
        }
    }

    ///<Summary>
    /// Constructor
    ///<Summary>
    public DepartmentSimple(VelmeFen.EvverexAdministratorService.DepartmentSimpleSoap value)
    {
        // A missing record gives a null instance instead of an exception.
        this._isNull = value == null;
        if (this._isNull)
        {
            _id = -1;
            _code = null;
            _name = null;
            _data_one = null;
            _data_two = null;
            _data_three = null;
        }
        else
        {
            // The id is text from the service. int.Parse throws on null, non-numeric or values
            // beyond the Int32 range.
            _id = int.Parse(value.id);
            // The strings are copied unchanged. Write stores a null one as an empty string.
            _code = value.code;
            _name = value.name;
            _data_one = value.data_one;
            _data_two = value.data_two;
            _data_three = value.data_three;
        }
    }

    ///<Summary>
    /// Return string representation of value of type
    ///<Summary>
    public override string ToString()
    {
        return String.Format("id:{0}, code:{1}, name:{2}, data_one:{3}, data_two:{4}, data_three:{5}", this._id.ToString(), this._code, this._name, this._data_one, this._data_two, this._data_three);
    }

    ///<Summary>
    /// Function is not implemened
    ///<Summary>
    [SqlMethod(OnNullCall = false)]
    public static DepartmentSimple Parse(System.Data.SqlTypes.SqlString value)
    {
        // Always throws. Conversion from a SQL string is not available.
        throw new Exception("Parse method is not implemented!");
    }

    ///<Summary>
    /// Read format field from bin reader
    ///<Summary>
    public void Read(System.IO.BinaryReader reader)
    {
        // A true flag ends the read, and the other fields are left untouched.
        this._isNull = reader.ReadBoolean();
        if (!this._isNull)
        {
            this._id = reader.ReadInt32();
            this._code = reader.ReadString();
            this._name = reader.ReadString();
            this._data_one = reader.ReadString();
            this._data_two = reader.ReadString();
            this._data_three = reader.ReadString();
        }
    }
    ///<Summary>
    /// Write format field to bin writer
    ///<Summary>
    public void Write(System.IO.BinaryWriter writer)
    {
        // A null value occupies one byte.
        writer.Write(this._isNull);
        if (!this._isNull)
        {
            writer.Write(this._id);
            // BinaryWriter.Write(string) throws on null, so each string writes null as empty.
            writer.Write(this._code ?? String.Empty);
            writer.Write(this._name ?? String.Empty);
            writer.Write(this._data_one ?? String.Empty);
            writer.Write(this._data_two ?? String.Empty);
            writer.Write(this._data_three ?? String.Empty);
        }
    }
}
