using System;
using System.Data.SqlTypes;
using Microsoft.SqlServer.Server;

/// <summary>
/// Same shape as ClassificatorSimple: a null flag, id, pid and five strings. The order in Read must
/// mirror Write exactly.
/// </summary>
[Microsoft.SqlServer.Server.SqlUserDefinedType(Microsoft.SqlServer.Server.Format.UserDefined, IsByteOrdered = true, IsFixedLength = false, MaxByteSize = -1)]
[Serializable]
public struct JobSimple : INullable, IBinarySerialize
{
    ///<Summary>
    /// internal inntial value
    ///<Summary>
    private int _id;
    private int _pid;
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
            // Not null-aware. A null instance gives -1 when built from a missing record and 0 when
            // taken from Null.
            return this._id;
        }
    }
    ///<Summary>
    /// public property. Return data about simple field.
    ///<Summary>
    public System.Data.SqlTypes.SqlInt32 pid
    {
        get
        {
            // pid follows the same rule as id for null instances.
            return this._pid;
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
    public static JobSimple Null
    {
        get
        {
            JobSimple answer = new JobSimple();
            // id and pid stay 0 here, since only the flag is changed.
            answer._isNull = true;
            return answer;
        }
    }

    ///<Summary>
    /// Constructor
    ///<Summary>
    public JobSimple(VelmeFen.EvverexAdministratorService.JobSimpleSoap value)
    {
        // A null service record maps to a null instance.
        this._isNull = value == null;
        if (this._isNull)
        {
            _id = -1;
            _pid = -1;
            _code = null;
            _name = null;
            _data_one = null;
            _data_two = null;
            _data_three = null;
        }
        else
        {
            // id and pid are parsed from text. int.Parse throws on null, non-numeric or
            // overflowing input, such as "2147483648", which is one past Int32.MaxValue.
            _id = int.Parse(value.id);
            _pid = int.Parse(value.pid);
            // The strings are taken as given. Write stores a null one as an empty string.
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
        return String.Format("id:{0}, pid:{1}, code:{2}, name:{3}, data_one:{4}, data_two:{5}, data_three:{6}", this._id.ToString(), this._pid.ToString(), this._code, this._name, this._data_one, this._data_two, this._data_three);
    }

    ///<Summary>
    /// Function is not implemened
    ///<Summary>
    [SqlMethod(OnNullCall = false)]
    public static JobSimple Parse(System.Data.SqlTypes.SqlString value)
    {
        // Always throws. Values come only from the service record or from the binary form.
        throw new Exception("Parse method is not implemented!");
    }

    ///<Summary>
    /// Read format field from bin reader
    ///<Summary>
    public void Read(System.IO.BinaryReader reader)
    {
        // When the flag is true, nothing follows and the fields keep their old contents.
        this._isNull = reader.ReadBoolean();
        if (!this._isNull)
        {
            this._id = reader.ReadInt32();
            this._pid = reader.ReadInt32();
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
        // A null value is one byte.
        writer.Write(this._isNull);
        if (!this._isNull)
        {
            writer.Write(this._id);
            // The two Int32 values must stay in this order, because Read decodes them by position.
            writer.Write(this._pid);
            // A null string is written as empty here and in each write below.
            writer.Write(this._code ?? String.Empty);
            writer.Write(this._name ?? String.Empty);
            writer.Write(this._data_one ?? String.Empty);
            writer.Write(this._data_two ?? String.Empty);
            writer.Write(this._data_three ?? String.Empty);
        }
    }
}
