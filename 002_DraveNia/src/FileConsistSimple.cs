using System;
using System.Data.SqlTypes;
using Microsoft.SqlServer.Server;

/// <summary>
/// One part of a file. Layout: a null flag, id, then four strings, read and written in declaration
/// order.
/// </summary>
[Microsoft.SqlServer.Server.SqlUserDefinedType(Microsoft.SqlServer.Server.Format.UserDefined, IsByteOrdered = true, IsFixedLength = false, MaxByteSize = -1)]
[Serializable]
public struct FileConsistSimple : INullable, IBinarySerialize
{
    ///<Summary>
    /// internal inntial value
    ///<Summary>
    private int _id;
    private String _name;
    private String _revcode;
    private String _revname;
    private String _revdata;
    private bool _isNull;

    ///<Summary>
    /// public property. Return data about simple field.
    ///<Summary>
    public System.Data.SqlTypes.SqlInt32 id
    {
        get
        {
            // A null instance gives 0 here, not SQL NULL.
            return this._id;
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
    public System.Data.SqlTypes.SqlString revcode
    {
        get
        {
            return this._revcode;
        }
    }
    ///<Summary>
    /// public property. Return data about simple field.
    ///<Summary>
    public System.Data.SqlTypes.SqlString revname
    {
        get
        {
            return this._revname;
        }
    }
    ///<Summary>
    /// public property. Return data about simple field.
    ///<Summary>
    public System.Data.SqlTypes.SqlString revdata
    {
        get
        {
            return this._revdata;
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
    public static FileConsistSimple Null
    {
        get
        {
            FileConsistSimple answer = new FileConsistSimple();
            answer._isNull = true;
            // Only the flag is set, and the fields keep their defaults: id 0 and strings null.
            return answer;
        }
    }

    ///<Summary>
    /// Constructor
    ///<Summary>
    public FileConsistSimple(VelmeFen.EvverexAdministratorService.FileConsistSimpleSoap value)
    {
        // A missing part record becomes a null instance.
        this._isNull = value == null;
        if (this._isNull)
        {
            _id = 0;
            _name = null;
            _revcode = null;
            _revname = null;
            _revdata = null;
        }
        else
        {
            // The id is text. int.Parse throws on null, non-numeric or out-of-range values.
            _id = int.Parse(value.id);
            // The strings are kept as received. Write stores a null one as an empty string.
            _name = value.name;
            _revcode = value.revcode;
            _revname = value.revname;
            _revdata = value.revdata;
        }
    }

    ///<Summary>
    /// Return string representation of value of type
    ///<Summary>
    public override string ToString()
    {
        return String.Format("id:{0}, name:{1}, revcode:{2}, revname:{3}, revdata:{4}", this._id.ToString(), this._name, this._revcode, this._revname, this._revdata);
    }

    ///<Summary>
    /// Function is not implemened
    ///<Summary>
    [SqlMethod(OnNullCall = false)]
    public static FileConsistSimple Parse(System.Data.SqlTypes.SqlString value)
    {
        // Always throws. Parts cannot be created from SQL text.
        throw new Exception("Parse method is not implemented!");
    }

    ///<Summary>
    /// Read format field from bin reader
    ///<Summary>
    public void Read(System.IO.BinaryReader reader)
    {
        // When the flag is true, the read ends and the fields are left unchanged. Inside a list,
        // this keeps the stream aligned for the next part.
        this._isNull = reader.ReadBoolean();
        if (!this._isNull)
        {
            this._id = reader.ReadInt32();
            this._name = reader.ReadString();
            this._revcode = reader.ReadString();
            this._revname = reader.ReadString();
            this._revdata = reader.ReadString();
        }
    }
    ///<Summary>
    /// Write format field to bin writer
    ///<Summary>
    public void Write(System.IO.BinaryWriter writer)
    {
        // A null part is stored as this single byte.
        writer.Write(this._isNull);
        if (!this._isNull)
        {
            writer.Write(this._id);
            // BinaryWriter.Write(string) throws on null, so each string writes null as empty.
            writer.Write(this._name ?? String.Empty);
            writer.Write(this._revcode ?? String.Empty);
            writer.Write(this._revname ?? String.Empty);
            writer.Write(this._revdata ?? String.Empty);
        }
    }
}
