using System;
using System.Data.SqlTypes;
using Microsoft.SqlServer.Server;

/// <summary>
/// Layout: a null flag, id, pid, defid, description, flags. The string sits between Int32 fields,
/// so an int moved across it would be decoded as part of the string.
/// </summary>
[Microsoft.SqlServer.Server.SqlUserDefinedType(Microsoft.SqlServer.Server.Format.UserDefined, IsByteOrdered = true, IsFixedLength = false, MaxByteSize = -1)]
[Serializable]
public struct ObjectrefSimple : INullable, IBinarySerialize
{
    ///<Summary>
    /// internal inntial value
    ///<Summary>
    private int _id;
    private int _pid;
    private int _defid;
    private String _description;
    private int _flags;
    private bool _isNull;

    ///<Summary>
    /// public property. Return data about simple field.
    ///<Summary>
    public System.Data.SqlTypes.SqlInt32 id
    {
        get
        {
            // A null instance reports 0 here. Unlike most of the other types, this one uses 0
            // rather than -1 for a missing record.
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
            return this._pid;
        }
    }
    ///<Summary>
    /// public property. Return data about simple field.
    ///<Summary>
    public System.Data.SqlTypes.SqlInt32 defid
    {
        get
        {
            return this._defid;
        }
    }
    ///<Summary>
    /// public property. Return data about simple field.
    ///<Summary>
    public System.Data.SqlTypes.SqlString description
    {
        get
        {
            return this._description;
        }
    }
    ///<Summary>
    /// public property. Return data about simple field.
    ///<Summary>
    public System.Data.SqlTypes.SqlInt32 flags
    {
        get
        {
            // flags is returned as a plain Int32. No bits are interpreted in this type.
            return this._flags;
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
    public static ObjectrefSimple Null
    {
        get
        {
            ObjectrefSimple answer = new ObjectrefSimple();
            answer._isNull = true;
            // Only the flag is set, and all ints are 0. This matches what the constructor gives a
            // null record.
            return answer;
        }
    }

    ///<Summary>
    /// Constructor
    ///<Summary>
    public ObjectrefSimple(VelmeFen.EvverexAdministratorService.ObjectrefSimpleSoap value)
    {
        // A missing record becomes a null instance with zeroed numbers.
        this._isNull = value == null;
        if (this._isNull)
        {
            _id = 0;
            _pid = 0;
            _defid = 0;
            _description = null;
            _flags = 0;
        }
        else
        {
            // Four fields are parsed from text. int.Parse throws on null, non-numeric or
            // out-of-range input in any of them, for example an empty flags value.
            _id = int.Parse(value.id);
            _pid = int.Parse(value.pid);
            _defid = int.Parse(value.defid);
            // description is the only string. Write stores null as an empty string.
            _description = value.description;
            _flags = int.Parse(value.flags);
        }
    }

    ///<Summary>
    /// Return string representation of value of type
    ///<Summary>
    public override string ToString()
    {
        return String.Format("id:{0}, pid:{1}, defid:{2}, description:{3}, flags:{4}", this._id.ToString(), this._pid.ToString(), this._defid.ToString(), this._description, this._flags.ToString());
    }

    ///<Summary>
    /// Function is not implemened
    ///<Summary>
    [SqlMethod(OnNullCall = false)]
    public static ObjectrefSimple Parse(System.Data.SqlTypes.SqlString value)
    {
        // Always throws. This type cannot be built from SQL text.
        throw new Exception("Parse method is not implemented!");
    }

    ///<Summary>
    /// Read format field from bin reader
    ///<Summary>
    public void Read(System.IO.BinaryReader reader)
    {
        // When the flag is true, the read stops and the fields are not reset.
        this._isNull = reader.ReadBoolean();
        if (!this._isNull)
        {
            this._id = reader.ReadInt32();
            this._pid = reader.ReadInt32();
            this._defid = reader.ReadInt32();
            this._description = reader.ReadString();
            this._flags = reader.ReadInt32();
        }
    }
    ///<Summary>
    /// Write format field to bin writer
    ///<Summary>
    public void Write(System.IO.BinaryWriter writer)
    {
        // A null value serializes to the flag alone.
        writer.Write(this._isNull);
        if (!this._isNull)
        {
            writer.Write(this._id);
            writer.Write(this._pid);
            writer.Write(this._defid);
            // Written between defid and flags. Read expects exactly this position, and a null
            // value is written as empty.
            writer.Write(this._description ?? String.Empty);
            writer.Write(this._flags);
        }
    }
}
