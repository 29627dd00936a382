/*
 * Holds the value list of an attribute as a SQL Server user-defined type, mixing wrapped directory
 * objects, decimals and strings. The constructor converts soap objects of eight kinds into their
 * matching Simple types and keeps any other item as it is. The As methods check the index and the
 * stored runtime type and throw on a mismatch, AsString turns any item into display text, and
 * Write and Read store each item behind an AValueT tag so the mix survives the binary round trip.
 */
using System;
using System.Data.SqlTypes;
using Microsoft.SqlServer.Server;
using System.Collections.ObjectModel;
using VelmeFen.EvverexAdministratorService;

namespace DraveNia
{
	[Serializable()]
	[SqlUserDefinedType(Format.UserDefined, IsFixedLength = false, IsByteOrdered = true, MaxByteSize = -1)]
	public struct Value : INullable, IBinarySerialize
	{
		Collection<object> _value;
		bool _isNull;

		/// <summary>
		/// Reads 0 both for the null instance and when Read found no items, since neither has a
		/// list.
		/// </summary>
		public SqlInt32 count { get { return _value == null ? 0 : _value.Count; } }

		public bool IsNull { get { return _isNull; } }

		public static Value Null { get { Value value = new Value(); value._isNull = true; return value; } }

		public Value(object[] value)
		{
			// A null array makes a null instance; an empty array makes a non-null one with an
			// empty list.
			_isNull = value == null;
			if (_isNull)
			{
				_value = null;
			}
			else
			{
				_value = new Collection<object>();
				foreach (object item in value)
				{
					// Each soap type maps to exactly one Simple wrapper, tested in this order; any
					// other item is stored unchanged and is later treated by its runtime type.
					if (item is OrganizationSimpleSoap) { _value.Add(new OrganizationSimple(item as OrganizationSimpleSoap)); }
					else if (item is UserSimpleSoap) { _value.Add(new UserSimple(item as UserSimpleSoap)); }
					else if (item is GroupSimpleSoap) { _value.Add(new GroupSimple(item as GroupSimpleSoap)); }
					else if (item is ClassificatorSimpleSoap) { _value.Add(new ClassificatorSimple(item as ClassificatorSimpleSoap)); }
					else if (item is DepartmentSimpleSoap) { _value.Add(new DepartmentSimple(item as DepartmentSimpleSoap)); }
					else if (item is JobSimpleSoap) { _value.Add(new JobSimple(item as JobSimpleSoap)); }
					else if (item is ObjectrefSimpleSoap) { _value.Add(new ObjectrefSimple(item as ObjectrefSimpleSoap)); }
					else if (item is FileSimpleSoap) { _value.Add(new FileSimple(item as FileSimpleSoap)); }
					else { _value.Add(item); }
				}
			}
		}

		/// <summary>
		/// This and the other As methods except AsString follow one pattern: an index from 0 to
		/// count - 1, then a runtime type check, with an exception rather than a default value on
		/// either failure.
		/// </summary>
		public OrganizationSimple AsOrganization(int index)
		{
			if (index < 0 || index >= count) { throw new Exception("Index out of range!"); }
			if (_value[index] is OrganizationSimple) { return (OrganizationSimple)_value[index]; }
			else { throw new Exception("Invalid value!"); }
		}

		public UserSimple AsUser(int index)
		{
			if (index < 0 || index >= count) { throw new Exception("Index out of range!"); }
			if (_value[index] is UserSimple) { return (UserSimple)_value[index]; }
			else { throw new Exception("Invalid value!"); }
		}

		public GroupSimple AsGroup(int index)
		{
			if (index < 0 || index >= count) { throw new Exception("Index out of range!"); }
			if (_value[index] is GroupSimple) { return (GroupSimple)_value[index]; }
			else { throw new Exception("Invalid value!"); }
		}

		public ClassificatorSimple AsClassificator(int index)
		{
			if (index < 0 || index >= count) { throw new Exception("Index out of range!"); }
			if (_value[index] is ClassificatorSimple) { return (ClassificatorSimple)_value[index]; }
			else { throw new Exception("Invalid value!"); }
		}

		public DepartmentSimple AsDepartment(int index)
		{
			if (index < 0 || index >= count) { throw new Exception("Index out of range!"); }
			if (_value[index] is DepartmentSimple) { return (DepartmentSimple)_value[index]; }
			else { throw new Exception("Invalid value!"); }
		}

		public JobSimple AsJob(int index)
		{
			if (index < 0 || index >= count) { throw new Exception("Index out of range!"); }
			if (_value[index] is JobSimple) { return (JobSimple)_value[index]; }
			else { throw new Exception("Invalid value!"); }
		}

		public ObjectrefSimple AsObjectref(int index)
		{
			if (index < 0 || index >= count) { throw new Exception("Index out of range!"); }
			if (_value[index] is ObjectrefSimple) { return (ObjectrefSimple)_value[index]; }
			else { throw new Exception("Invalid value!"); }
		}

		public FileSimple AsFile(int index)
		{
			if (index < 0 || index >= count) { throw new Exception("Index out of range!"); }
			if (_value[index] is FileSimple) { return (FileSimple)_value[index]; }
			else { throw new Exception("Invalid value!"); }
		}

		public SqlDateTime AsDateTime(int index)
		{
			if (index < 0 || index >= count) { throw new Exception("Index out of range!"); }
			// Dates are kept as text and parsed on each call against Constants.formats with the
			// invariant culture, so the result does not depend on the server culture; text
			// matching none of the formats throws with the text in the message.
			if (_value[index] is string)
			{
				DateTime dt;
				if (DateTime.TryParseExact((_value[index] as string), Constants.formats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dt))
				{
					return dt;
				}
				else
				{
					throw new Exception(String.Format("Invalid datetime value '{0}'!", (_value[index] as string)));
				}
			}
			else { throw new Exception("Invalid value!"); }
		}

		public SqlDecimal AsDecimal(int index)
		{
			if (index < 0 || index >= count) { throw new Exception("Index out of range!"); }
			// Only a stored decimal qualifies; a string such as "1.5" throws rather than being
			// parsed, unlike in AsInteger and AsDateTime.
			if (_value[index] is decimal) { return new SqlDecimal(Convert.ToDecimal(_value[index])); }
			else { throw new Exception("Invalid value!"); }
		}

		public SqlInt32 AsInteger(int index)
		{
			if (index < 0 || index >= count) { throw new Exception("Index out of range!"); }
			if (_value[index] is string) 
			{
				int i;
				// int.TryParse uses the current culture and the integer style: "42" gives 42,
				// while "4.2" or a number beyond the Int32 range throws.
				if (int.TryParse((_value[index] as string), out i))
				{
					return i;
				}
				else
				{
					throw new Exception(String.Format("Invalid int value '{0}'!", (_value[index] as string)));
				}
			}
			else { throw new Exception("Invalid value!"); }
		}

		public SqlString AsString(int index)
		{
			if (index < 0 || index >= count) { throw new Exception("Index out of range!"); }
			// Each wrapper contributes one display field: name for most, description for users and
			// object references, nowname for files. A decimal is formatted with "G", so 12.5 gives
			// "12.5", and anything else uses its own ToString.
			if (_value[index] is OrganizationSimple) { return ((OrganizationSimple)_value[index]).name; }
			else if (_value[index] is UserSimple) { return ((UserSimple)_value[index]).description; }
			else if (_value[index] is GroupSimple) { return ((GroupSimple)_value[index]).name; }
			else if (_value[index] is ClassificatorSimple) { return ((ClassificatorSimple)_value[index]).name; }
			else if (_value[index] is DepartmentSimple) { return ((DepartmentSimple)_value[index]).name; }
			else if (_value[index] is JobSimple) { return ((JobSimple)_value[index]).name; }
			else if (_value[index] is ObjectrefSimple) { return ((ObjectrefSimple)_value[index]).description; }
			else if (_value[index] is FileSimple) { return ((FileSimple)_value[index]).nowname; }
			else if (_value[index] is decimal) { return Convert.ToDecimal(_value[index]).ToString("G"); }
			else { return _value[index].ToString(); }
		}

		public override string ToString()
		{
			// Only the size is shown, so a list of three gives "Count = 3" and the null instance
			// gives "Count = 0".
			return String.Format("Count = {0}", count.ToString());
		}

		[SqlMethod(OnNullCall=false)]
		public static Value Parse(SqlString value)
		{
			throw new Exception("Parse method is not implemented!");
		}

		public void Read(System.IO.BinaryReader reader)
		{
			_isNull = reader.ReadBoolean();
			if (!_isNull)
			{
				int count = reader.ReadInt32();
				// With no items the list stays null rather than empty; count still reads 0 through
				// its null check.
				_value = count == 0 ? null : new Collection<object>();
				for (int i = 0; i < count; i++)
				{
					// Each item starts with the AValueT tag that Write put there, and the tag
					// decides which reader consumes the bytes that follow, so both methods must
					// use the same tags and payload layouts; any tag not listed, STRING included,
					// is read as a string.
					int type = reader.ReadInt32();
					if (type == (int)AValueT.Organization) { OrganizationSimple item = new OrganizationSimple(); item.Read(reader); _value.Add(item); }
					else if (type == (int)AValueT.User) { UserSimple item = new UserSimple(); item.Read(reader); _value.Add(item); }
					else if (type == (int)AValueT.Group) { GroupSimple item = new GroupSimple(); item.Read(reader); _value.Add(item); }
					else if (type == (int)AValueT.Classificator) { ClassificatorSimple item = new ClassificatorSimple(); item.Read(reader); _value.Add(item); }
					else if (type == (int)AValueT.Department) { DepartmentSimple item = new DepartmentSimple(); item.Read(reader); _value.Add(item); }
					else if (type == (int)AValueT.Job) { JobSimple item = new JobSimple(); item.Read(reader); _value.Add(item); }
					else if (type == (int)AValueT.Objectref) { ObjectrefSimple item = new ObjectrefSimple(); item.Read(reader); _value.Add(item); }
					else if (type == (int)AValueT.File) { FileSimple item = new FileSimple(); item.Read(reader); _value.Add(item); }
					else if (type == (int)AValueT.FLOAT) { _value.Add(reader.ReadDecimal()); }
					else { _value.Add(reader.ReadString()); }
				}
			}
		}

		public void Write(System.IO.BinaryWriter writer)
		{
			writer.Write(_isNull);
			if (!_isNull)
			{
				// The count written must equal the number of tagged items that follow, since Read
				// loops exactly that many times.
				int count = _value == null ? 0 : _value.Count;
				writer.Write(count);
				for (int i = 0; i < count; i++)
				{
					// The tests run in the same order as in the constructor; decimals are tagged
					// FLOAT and written in the 16-byte decimal form of BinaryWriter, which
					// ReadDecimal restores exactly.
					if (_value[i] is OrganizationSimple) { writer.Write((int)AValueT.Organization); ((OrganizationSimple)_value[i]).Write(writer); }
					else if (_value[i] is UserSimple) { writer.Write((int)AValueT.User); ((UserSimple)_value[i]).Write(writer); }
					else if (_value[i] is GroupSimple) { writer.Write((int)AValueT.Group); ((GroupSimple)_value[i]).Write(writer); }
					else if (_value[i] is ClassificatorSimple) { writer.Write((int)AValueT.Classificator); ((ClassificatorSimple)_value[i]).Write(writer); }
					else if (_value[i] is DepartmentSimple) { writer.Write((int)AValueT.Department); ((DepartmentSimple)_value[i]).Write(writer); }
					else if (_value[i] is JobSimple) { writer.Write((int)AValueT.Job); ((JobSimple)_value[i]).Write(writer); }
					else if (_value[i] is ObjectrefSimple) { writer.Write((int)AValueT.Objectref); ((ObjectrefSimple)_value[i]).Write(writer); }
					else if (_value[i] is FileSimple) { writer.Write((int)AValueT.File); ((FileSimple)_value[i]).Write(writer); }
					else if (_value[i] is decimal) { writer.Write((int)AValueT.FLOAT); writer.Write(Convert.ToDecimal(_value[i])); }
					else { writer.Write((int)AValueT.STRING); writer.Write(_value[i] as string); }
				}
			}
		}
	}
}
