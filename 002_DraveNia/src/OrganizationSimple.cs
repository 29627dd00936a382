using System;
using System.Data.SqlTypes;
using Microsoft.SqlServer.Server;

/// <summary>
/// The serialized form is a null flag followed by the fields in declaration order. Read and Write
/// must keep the same order, because stored values are decoded by position alone.
/// </summary>
[Microsoft.SqlServer.Server.SqlUserDefinedType(Microsoft.SqlServer.Server.Format.UserDefined, IsByteOrdered = true, IsFixedLength = false, MaxByteSize = -1)]
[Serializable]
public struct OrganizationSimple : INullable, IBinarySerialize
{
    ///<Summary>
    /// internal inntial value
    ///<Summary>
    private int _id;
    private String _code;
    private String _name;
    private String _shortname;
    private bool _isNull;

    ///<Summary>
    /// public property. Return data about simple field.
    ///<Summary>
    public System.Data.SqlTypes.SqlInt32 id
    {
        get
        {
            // A null instance still returns the underlying int here: -1 when built from a null
            // record, 0 when taken from Null. Callers should check IsNull first.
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
    public System.Data.SqlTypes.SqlString shortname
    {
        get
        {
            return this._shortname;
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
    public static OrganizationSimple Null
    {
        get
        {
            OrganizationSimple answer = new OrganizationSimple();
            // The other fields stay at their defaults: id 0 and strings null. This differs from
            // the -1 id the constructor gives a null record.
            answer._isNull = true;
            return answer;
        }
    }

    ///<Summary>
    /// Constructor
    ///<Summary>
    public OrganizationSimple(VelmeFen.EvverexAdministratorService.OrganizationSimpleSoap value)
    {
        // A missing record becomes a null instance rather than an error.
        this._isNull = value == null;
        if (this._isNull)
        {
            _id = -1;
            _code = null;
            _name = null;
            _shortname = null;
        }
        else
        {
            // The service sends the id as text. int.Parse throws if it is null, not numeric, or
            // outside the Int32 range, so one bad record fails the whole conversion.
            _id = int.Parse(value.id);
            // The strings are kept as given and may be null. Write stores a null one as an empty
            // string.
            _code = value.code;
            _name = value.name;
            _shortname = value.shortname;
        }
    }

    ///<Summary>
    /// Return string representation of value of type
    ///<Summary>
    public override string ToString()
    {
        return String.Format("id:{0}, code:{1}, name:{2}, shortname:{3}", this._id.ToString(), this._code, this._name, this._shortname);
    }

    ///<Summary>
    /// Function is not implemened
    ///<Summary>
    [SqlMethod(OnNullCall = false)]
    public static OrganizationSimple Parse(System.Data.SqlTypes.SqlString value)
    {
        // Always throws, so a text-to-type conversion in SQL fails. Values can only come from the
        // constructor or the binary form.
        throw new Exception("Parse method is not implemented!");
    }

    ///<Summary>
    /// Read format field from bin reader
    ///<Summary>
    public void Read(System.IO.BinaryReader reader)
    {
        // When the flag is true, nothing else is read and the other fields keep whatever they held
        // before.
        this._isNull = reader.ReadBoolean();
        if (!this._isNull)
        {
            this._id = reader.ReadInt32();
            this._code = reader.ReadString();
            this._name = reader.ReadString();
            this._shortname = reader.ReadString();
        }
    }
    ///<Summary>
    /// Write format field to bin writer
    ///<Summary>
    public void Write(System.IO.BinaryWriter writer)
    {
        // A null instance is written as the single flag byte.
        writer.Write(this._isNull);
        if (!this._isNull)
        {
            writer.Write(this._id);
            // BinaryWriter.Write(string) throws on null, so code, name and shortname write null
            // as empty.
            writer.Write(this._code ?? String.Empty);
            writer.Write(this._name ?? String.Empty);
            writer.Write(this._shortname ?? String.Empty);
        }
    }
}
