using System;
using System.Data.SqlTypes;
using Microsoft.SqlServer.Server;
using DraveNia;

/// <summary>
/// Layout: a null flag, id, vid, four strings, isdeleted, size, then the nested consist list in its
/// own binary form. The nested part must stay last, because Read hands the same reader to it.
/// </summary>
[Microsoft.SqlServer.Server.SqlUserDefinedType(Microsoft.SqlServer.Server.Format.UserDefined, IsByteOrdered = true, IsFixedLength = false, MaxByteSize = -1)]
[Serializable]
public struct FileSimple : INullable, IBinarySerialize
{
    ///<Summary>
    /// internal inntial value
    ///<Summary>
    private int _id;
    private int _vid;
    private String _nowname;
    private String _revcode;
    private String _revname;
    private String _revdata;
    private int _isdeleted;
    private int _size;
    private FileConsistsSimple _consist;
    private bool _isNull;

    ///<Summary>
    /// public property. Return data about simple field.
    ///<Summary>
    public System.Data.SqlTypes.SqlInt32 id
    {
        get
        {
            // A null instance returns 0 here, not SQL NULL.
            return this._id;
        }
    }
    ///<Summary>
    /// public property. Return data about simple field.
    ///<Summary>
    public System.Data.SqlTypes.SqlInt32 vid
    {
        get
        {
            return this._vid;
        }
    }
    ///<Summary>
    /// public property. Return data about simple field.
    ///<Summary>
    public System.Data.SqlTypes.SqlString nowname
    {
        get
        {
            return this._nowname;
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
    /// public property. Return data about simple field.
    ///<Summary>
    public System.Data.SqlTypes.SqlInt32 isdeleted
    {
        get
        {
            // isdeleted is kept as the integer parsed from the service text. It is not converted
            // to a boolean.
            return this._isdeleted;
        }
    }
    ///<Summary>
    /// public property. Return data about simple field.
    ///<Summary>
    public System.Data.SqlTypes.SqlInt32 size
    {
        get
        {
            // size is an Int32, so the service value must fit in Int32. Anything above 2147483647
            // makes the constructor throw.
            return this._size;
        }
    }
    ///<Summary>
    /// public property. Return file consist list.
    ///<Summary>
    public FileConsistsSimple consist
    {
        get
        {
            // For an instance from Null this is the default list value, not
            // FileConsistsSimple.Null, because only the flag is set.
            return this._consist;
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
    public static FileSimple Null
    {
        get
        {
            FileSimple answer = new FileSimple();
            answer._isNull = true;
            // _consist stays at its default value here rather than FileConsistsSimple.Null, which
            // the constructor uses for a missing record.
            return answer;
        }
    }

    ///<Summary>
    /// Constructor
    ///<Summary>
    public FileSimple(VelmeFen.EvverexAdministratorService.FileSimpleSoap value)
    {
        // A missing record gives a null instance, and its list is set to the list type's Null.
        this._isNull = value == null;
        if (this._isNull)
        {
            _id = 0;
            _vid = 0;
            _nowname = null;
            _revcode = null;
            _revname = null;
            _revdata = null;
            _isdeleted = 0;
            _size = 0;
            // The list uses its own Null so that callers reading consist get a null list instead
            // of a default one.
            _consist = FileConsistsSimple.Null;
        }
        else
        {
            // Four numeric fields are parsed from text. Any null, non-numeric or out-of-range
            // value throws and stops the conversion.
            _id = int.Parse(value.id);
            _vid = int.Parse(value.vid);
            // The four strings are kept as given. Write stores a null one as an empty string.
            _nowname = value.nowname;
            _revcode = value.revcode;
            _revname = value.revname;
            _revdata = value.revdata;
            _isdeleted = int.Parse(value.isdeleted);
            _size = int.Parse(value.size);
            // The list is built from the service's part records by its own constructor.
            _consist = new FileConsistsSimple(value.consist);
        }
    }

    ///<Summary>
    /// Return string representation of value of type
    ///<Summary>
    public override string ToString()
    {
        // Calls consist.count, so the list must be usable even when the file record is null.
        return String.Format("id:{0}, vid:{1}, nowname:{2}, revcode:{3}, revname:{4}, revdata:{5}, isdeleted:{6}, size:{7}, consist:Count = {8}", this._id.ToString(), this._vid.ToString(), this._nowname, this._revcode, this._revname, this._revdata, this._isdeleted.ToString(), this._size.ToString(), this.consist.count.ToString());
    }

    ///<Summary>
    /// Function is not implemened
    ///<Summary>
    [SqlMethod(OnNullCall = false)]
    public static FileSimple Parse(System.Data.SqlTypes.SqlString value)
    {
        // Always throws. File values come only from the service or the binary form.
        throw new Exception("Parse method is not implemented!");
    }

    ///<Summary>
    /// Read format field from bin reader
    ///<Summary>
    public void Read(System.IO.BinaryReader reader)
    {
        // When the flag is true, nothing else is read, including the nested list.
        this._isNull = reader.ReadBoolean();
        if (!this._isNull)
        {
            this._id = reader.ReadInt32();
            this._vid = reader.ReadInt32();
            this._nowname = reader.ReadString();
            this._revcode = reader.ReadString();
            this._revname = reader.ReadString();
            this._revdata = reader.ReadString();
            this._isdeleted = reader.ReadInt32();
            this._size = reader.ReadInt32();
            // A fresh list is created before reading, so no parts from a previous value are kept.
            this._consist = new FileConsistsSimple();
            // The list reads its data from the current reader position. This must match the place
            // where Write emits it.
            this._consist.Read(reader);
        }
    }
    ///<Summary>
    /// Write format field to bin writer
    ///<Summary>
    public void Write(System.IO.BinaryWriter writer)
    {
        // A null file is one byte, and no list data is written.
        writer.Write(this._isNull);
        if (!this._isNull)
        {
            writer.Write(this._id);
            writer.Write(this._vid);
            // BinaryWriter throws on a null string, so all four write null as empty.
            writer.Write(this._nowname ?? String.Empty);
            writer.Write(this._revcode ?? String.Empty);
            writer.Write(this._revname ?? String.Empty);
            writer.Write(this._revdata ?? String.Empty);
            writer.Write(this._isdeleted);
            writer.Write(this._size);
            // The nested list is written last, in its own format, directly into the same stream.
            this._consist.Write(writer);
        }
    }
}
