using System.Data.Sql;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using Microsoft.SqlServer.Server;

/// <summary>
/// Attribute type codes. The numbers are stored values, so existing codes must not be renumbered.
/// Codes 13 to 19 are unused, references use 20 and files use 99.
/// </summary>
public static class Constants
{
	///<Summary>
	/// Счетчик
	///</Summary>
	public const int ATTRIBUTEDEF_TYPE_COUNTER = 0;
	///<Summary>
	/// Строковый атрибут
	///</Summary>
	public const int ATTRIBUTEDEF_TYPE_STRING = 1;
	///<Summary>
	/// Целочисленный атрибут
	///</Summary>
	public const int ATTRIBUTEDEF_TYPE_INT = 2;
	///<Summary>
	/// Вещественный атрибут
	///</Summary>
	public const int ATTRIBUTEDEF_TYPE_REAL = 3;
	///<Summary>
	/// Дата-время атрибут
	///</Summary>
	public const int ATTRIBUTEDEF_TYPE_DATETIME = 4;
	///<Summary>
	/// Дата атрибут
	///</Summary>
	public const int ATTRIBUTEDEF_TYPE_DATE = 5;
	///<Summary>
	/// Время атрибут
	///</Summary>
	public const int ATTRIBUTEDEF_TYPE_TIME = 6;
	///<Summary>
	/// Организация атрибут
	///</Summary>
	public const int ATTRIBUTEDEF_TYPE_ORGANIZATION = 7;
	///<Summary>
	/// Пользователь атрибут
	///</Summary>
	public const int ATTRIBUTEDEF_TYPE_USER = 8;
	///<Summary>
	/// Группа атрибут
	///</Summary>
	public const int ATTRIBUTEDEF_TYPE_GROUP = 9;
	///<Summary>
	/// Классификатор атрибут
	///</Summary>
	public const int ATTRIBUTEDEF_TYPE_CLASSIFICATOR = 10;
	///<Summary>
	/// Отдел атрибут
	///</Summary>
	public const int ATTRIBUTEDEF_TYPE_DEPARTMENT = 11;
	///<Summary>
	/// Должность атрибут
	///</Summary>
	public const int ATTRIBUTEDEF_TYPE_JOB = 12;
	///<Summary>
	/// Ссылка атрибут
	///</Summary>
	public const int ATTRIBUTEDEF_TYPE_OBJECT = 20;
	///<Summary>
	/// Файл
	///</Summary>
	public const int ATTRIBUTEDEF_TYPE_FILE = 99;

	#region constants

	/// <summary>
	/// Exact-parse pattern: four-digit year, month, day, a space, then a 24-hour time with seconds,
	/// such as year-05-09 14:03:07. Input with a T separator or fractional seconds does not match.
	/// </summary>
	public static string[] formats = { "yyyy-MM-dd HH:mm:ss" };

	#endregion constants
}

/// <summary>
/// Tags that Value writes before each element of its binary form, so that Read knows how to read
/// it back. They are the stored attribute type codes, so they must not be renumbered either.
/// </summary>
public enum AValueT
{
	Organization = Constants.ATTRIBUTEDEF_TYPE_ORGANIZATION,
	User = Constants.ATTRIBUTEDEF_TYPE_USER,
	Group = Constants.ATTRIBUTEDEF_TYPE_GROUP,
	Classificator = Constants.ATTRIBUTEDEF_TYPE_CLASSIFICATOR,
	Department = Constants.ATTRIBUTEDEF_TYPE_DEPARTMENT,
	Job = Constants.ATTRIBUTEDEF_TYPE_JOB,
	Objectref = Constants.ATTRIBUTEDEF_TYPE_OBJECT,
	File = Constants.ATTRIBUTEDEF_TYPE_FILE,
	FLOAT = Constants.ATTRIBUTEDEF_TYPE_REAL,
	STRING = Constants.ATTRIBUTEDEF_TYPE_STRING
}
