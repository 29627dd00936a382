using System;
using System.Data.SqlTypes;
using Microsoft.SqlServer.Server;

/// <summary>
/// Same layout as the other record types: a null flag, then id, then six strings in declaration
/// order. Read and Write must match field for field.
/// </summary>
[Microsoft.SqlServer.Server.SqlUserDefinedType(Microsoft.SqlServer.Server.Format.UserDefined, IsByteOrdered = true, IsFixedLength = false, MaxByteSize = -1)]
[Serializable]
public struct UserSimple : INullable, IBinarySerialize
{
    ///<Summary>
    /// internal inntial value
    ///<Summary>
    private int _id;
    private String _login;
    private String _email;
    private String _firstname;
    private String _middlename;
    private String _lastname;
    private String _description;
    private bool _isNull;

    ///<Summary>
    /// public property. Return data about simple field users in organization.
    ///<Summary>
    public System.Data.SqlTypes.SqlInt32 id
    {
        get
        {
            // For a null instance this still yields a number: -1 from the constructor, 0 from
            // Null. IsNull is the only reliable test.
            return this._id;
        }
    }
    ///<Summary>
    /// public property. Return data about simple field users in organization.
    ///<Summary>
    public System.Data.SqlTypes.SqlString login
    {
        get
        {
            return this._login;
        }
    }
    ///<Summary>
    /// public property. Return data about simple field users in organization.
    ///<Summary>
    public System.Data.SqlTypes.SqlString email
    {
        get
        {
            return this._email;
        }
    }
    ///<Summary>
    /// public property. Return data about simple field users in organization.
    ///<Summary>
    public System.Data.SqlTypes.SqlString firstname
    {
        get
        {
            return this._firstname;
        }
    }
    ///<Summary>
    /// public property. Return data about simple field users in organization.
    ///<Summary>
    public System.Data.SqlTypes.SqlString middlename
    {
        get
        {
            return this._middlename;
        }
    }
    ///<Summary>
    /// public property. Return data about simple field users in organization.
    ///<Summary>
    public System.Data.SqlTypes.SqlString lastname
    {
        get
        {
            return this._lastname;
        }
    }
    ///<Summary>
    /// public property. Return data about simple field users in organization.
    ///<Summary>
    public System.Data.SqlTypes.SqlString description
    {
        get
        {
            return this._description;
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
    public static UserSimple Null
    {
        get
        {
            UserSimple answer = new UserSimple();
            // Only the flag is set, so the id here is 0, not the -1 the constructor uses for a
            // missing record.
            answer._isNull = true;
            return answer;
        }
    }

    ///<Summary>
    /// Constructor
    ///<Summary>
    public UserSimple(VelmeFen.EvverexAdministratorService.UserSimpleSoap value)
    {
        // A null service record gives a null instance instead of throwing.
        this._isNull = value == null;
        if (this._isNull)
        {
            _id = -1;
            _login = null;
            _email = null;
            _firstname = null;
            _middlename = null;
            _lastname = null;
            _description = null;
        }
        else
        {
            // The id arrives as text. int.Parse throws on null, non-numeric or out-of-range input,
            // such as "3000000000", which is above Int32.MaxValue.
            _id = int.Parse(value.id);
            // Any of these six strings may be null as received, as for a user with no middle name
            // or description. Write stores a null one as an empty string.
            _login = value.login;
            _email = value.email;
            _firstname = value.firstname;
            _middlename = value.middlename;
            _lastname = value.lastname;
            _description = value.description;
        }
    }

    ///<Summary>
    /// Return string representation of value of type
    ///<Summary>
    public override string ToString()
    {
        return String.Format("id:{0}, login:{1}, email:{2}, firstname:{3}, middlename:{4}, lastname:{5}, description:{6}", this._id.ToString(), this._login, this._email, this._firstname, this._middlename, this._lastname, this._description);
    }

    ///<Summary>
    /// Function is not implemened
    ///<Summary>
    [SqlMethod(OnNullCall = false)]
    public static UserSimple Parse(System.Data.SqlTypes.SqlString value)
    {
        // Always throws. No SQL string literal can be converted to this type.
        throw new Exception("Parse method is not implemented!");
    }

    ///<Summary>
    /// Read format field from bin reader
    ///<Summary>
    public void Read(System.IO.BinaryReader reader)
    {
        // When the flag is true, nothing further is read and the remaining fields are left as they
        // were.
        this._isNull = reader.ReadBoolean();
        if (!this._isNull)
        {
            this._id = reader.ReadInt32();
            this._login = reader.ReadString();
            this._email = reader.ReadString();
            this._firstname = reader.ReadString();
            this._middlename = reader.ReadString();
            this._lastname = reader.ReadString();
            this._description = reader.ReadString();
        }
    }
    ///<Summary>
    /// Write format field to bin writer
    ///<Summary>
    public void Write(System.IO.BinaryWriter writer)
    {
        // The flag goes first so that a null value takes one byte and Read can stop early.
        writer.Write(this._isNull);
        if (!this._isNull)
        {
            writer.Write(this._id);
            // Each string is length-prefixed by BinaryWriter, so the fields need no separators. A
            // null value is written as empty.
            writer.Write(this._login ?? String.Empty);
            writer.Write(this._email ?? String.Empty);
            writer.Write(this._firstname ?? String.Empty);
            writer.Write(this._middlename ?? String.Empty);
            writer.Write(this._lastname ?? String.Empty);
            writer.Write(this._description ?? String.Empty);
        }
    }
}
