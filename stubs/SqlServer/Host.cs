// Stand-in for SQL Server, which no registry here serves: the host's part. It runs DraveNia's
// functions as SQL Server runs them, one connection a run, and prints what they give.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data.SqlTypes;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using System.Xml;
using Microsoft.SqlServer.Server;

namespace SqlServerStub
{
    /// <summary>
    /// Reads calls from standard input, one a line: a function of AdministratorFunctions and its
    /// arguments, which are NULL, numbers, 'quoted text' or $column.Member('arg').member, a UDT
    /// column of the previous result's first row and the members called on it.
    /// </summary>
    public static class Host
    {
        /// <summary>
        /// The id of the current connection, which SELECT @@SPID answers.
        /// </summary>
        public static int Spid = 51;

        /// <summary>
        /// When the current connection was made, which its session's login_time answers. A later
        /// connection that SQL Server gives the same id has another.
        /// </summary>
        public static DateTime LoginTime = DateTime.Now;

        static readonly Regex Tokens = new Regex(@"\s*('(?:[^']|'')*'|-?\d+|\$?\w+|[(),.])");
        static Table _previous;

        public static void Main()
        {
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                if (line.Length == 0 || line.StartsWith("--"))
                    continue;
                Console.WriteLine("> " + line);
                try
                {
                    object result = Run(line);
                    Table table = result as Table;
                    if (table == null)
                    {
                        Console.WriteLine(Text(result));
                        continue;
                    }
                    Console.WriteLine(String.Join(" | ", table.columns));
                    foreach (object[] row in table.rows)
                        Console.WriteLine(String.Join(" | ", row.Select(Text)));
                    Console.WriteLine("({0} rows)", table.rows.Count);
                }
                catch (Exception e)
                {
                    Console.WriteLine("Msg: " + e.Message);
                }
            }
        }

        /// <summary>
        /// Runs one line of calls: a Table for a table function, else the scalar value.
        /// </summary>
        public static object Run(string line)
        {
            MatchCollection matches = Tokens.Matches(line);
            if (matches.Cast<Match>().Sum(m => m.Length) != line.TrimEnd().Length)
                throw new Exception("Incorrect syntax: " + line);
            Queue<string> tokens = new Queue<string>(matches.Cast<Match>().Select(m => m.Groups[1].Value));
            object result = Parse(tokens);
            if (tokens.Count > 0)
                throw new Exception("Incorrect syntax near " + tokens.Peek());
            return result;
        }

        /// <summary>
        /// Calls a [SqlFunction] of AdministratorFunctions as SQL Server does. A table function's
        /// TableDefinition must have as many columns as its FillRow method gives; each element of
        /// its result goes through FillRow, and each UDT column is stored and read back.
        /// </summary>
        public static object Call(string name, params object[] arguments)
        {
            MethodInfo method = typeof(AdministratorFunctions).GetMethods().FirstOrDefault(m => m.Name == name
                && m.GetParameters().Length == arguments.Length && m.IsDefined(typeof(SqlFunctionAttribute), false));
            if (method == null)
                throw new Exception(String.Format("Cannot find the function {0} with {1} arguments.", name, arguments.Length));
            SqlFunctionAttribute function = (SqlFunctionAttribute)method.GetCustomAttributes(typeof(SqlFunctionAttribute), false)[0];

            if (function.FillRowMethodName == null)
                return Invoke(method, null, arguments);

            MethodInfo fillRow = typeof(AdministratorFunctions).GetMethod(function.FillRowMethodName);
            Table table = new Table(Regex.Split(function.TableDefinition, @",(?![^(]*\))").Select(c => c.Trim().Split(' ')[0]).ToArray());
            int width = fillRow.GetParameters().Length - 1;
            if (width != table.columns.Length)
                throw new Exception(String.Format("{0}: its TableDefinition has {1} columns, but {2} gives {3}.",
                    name, table.columns.Length, fillRow.Name, width));

            IEnumerable result = (IEnumerable)Invoke(method, null, arguments);
            if (result != null)
            {
                foreach (object item in result)
                {
                    object[] row = new object[width + 1];
                    row[0] = item;
                    Invoke(fillRow, null, row, false);
                    table.rows.Add(row.Skip(1).Select(v => v is IBinarySerialize ? Store(v) : v).ToArray());
                }
            }
            return _previous = table;
        }

        static object Parse(Queue<string> tokens)
        {
            string token = Next(tokens);
            if (token.StartsWith("'"))
                return token.Substring(1, token.Length - 2).Replace("''", "'");
            if (Regex.IsMatch(token, @"^-?\d+$"))
                return int.Parse(token, CultureInfo.InvariantCulture);
            if (String.Equals(token, "NULL", StringComparison.OrdinalIgnoreCase))
                return null;

            object value;
            if (!token.StartsWith("$"))
                value = Call(token, Arguments(tokens));
            else if (_previous == null || _previous.rows.Count == 0)
                throw new Exception("The previous result has no row for " + token);
            else
                value = _previous[0, token.Substring(1)];

            while (tokens.Count > 0 && tokens.Peek() == ".")
            {
                tokens.Dequeue();
                string member = Next(tokens);
                object[] arguments = tokens.Count > 0 && tokens.Peek() == "(" ? Arguments(tokens) : null;
                // A member of a NULL instance is NULL, as in T-SQL.
                if (value == null || value is INullable && ((INullable)value).IsNull)
                    value = null;
                else if (arguments != null)
                {
                    MethodInfo method = value.GetType().GetMethods().FirstOrDefault(m => m.Name == member && m.GetParameters().Length == arguments.Length);
                    if (method == null)
                        throw new Exception(String.Format("Cannot find the method {0} of {1}.", member, value.GetType().Name));
                    value = Invoke(method, value, arguments);
                }
                else
                {
                    PropertyInfo property = value.GetType().GetProperty(member);
                    if (property == null)
                        throw new Exception(String.Format("Cannot find the property {0} of {1}.", member, value.GetType().Name));
                    value = property.GetValue(value, null);
                }
            }
            return value;
        }

        static object[] Arguments(Queue<string> tokens)
        {
            List<object> arguments = new List<object>();
            Next(tokens, "(");
            if (tokens.Count > 0 && tokens.Peek() == ")")
                tokens.Dequeue();
            else
                do arguments.Add(Parse(tokens)); while (Next(tokens, ",", ")") == ",");
            return arguments.ToArray();
        }

        static string Next(Queue<string> tokens, params string[] expected)
        {
            if (tokens.Count == 0)
                throw new Exception("Incorrect syntax near the end of the line");
            string token = tokens.Dequeue();
            if (expected.Length > 0 && !expected.Contains(token))
                throw new Exception("Incorrect syntax near " + token);
            return token;
        }

        /// <summary>
        /// Invokes a method with its arguments converted as SQL Server converts them and throws
        /// what the method threw.
        /// </summary>
        static object Invoke(MethodInfo method, object target, object[] arguments, bool convert = true)
        {
            ParameterInfo[] parameters = method.GetParameters();
            if (convert)
                for (int i = 0; i < arguments.Length; i++)
                    arguments[i] = Argument(arguments[i], parameters[i].ParameterType);
            try
            {
                return method.Invoke(target, arguments);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        /// <summary>
        /// Converts an argument to its parameter's type: NULL to the type's Null, text to SqlXml
        /// or through a UDT's Parse, a UDT by storing it.
        /// </summary>
        static object Argument(object value, Type type)
        {
            if (value == null)
            {
                FieldInfo field = type.GetField("Null", BindingFlags.Public | BindingFlags.Static);
                PropertyInfo property = type.GetProperty("Null", BindingFlags.Public | BindingFlags.Static);
                return field != null ? field.GetValue(null) : property != null ? property.GetValue(null, null)
                    : type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type.IsInstanceOfType(value))
                return value is IBinarySerialize ? Store(value) : value;
            if (type == typeof(SqlXml))
                return new SqlXml(XmlReader.Create(new StringReader((string)value)));
            if (typeof(IBinarySerialize).IsAssignableFrom(type))
                return Invoke(type.GetMethod("Parse"), null, new object[] { new SqlString((string)value) }, false);
            return Activator.CreateInstance(type, value);
        }

        /// <summary>
        /// SQL Server keeps a UDT value in its binary form: it writes it with Write and reads it back
        /// with Read into a new instance; a null value is kept as NULL.
        /// </summary>
        static object Store(object value)
        {
            if (((INullable)value).IsNull)
                return Argument(null, value.GetType());
            MemoryStream stream = new MemoryStream();
            ((IBinarySerialize)value).Write(new BinaryWriter(stream));
            stream.Position = 0;
            IBinarySerialize stored = (IBinarySerialize)Activator.CreateInstance(value.GetType());
            stored.Read(new BinaryReader(stream));
            return stored;
        }

        /// <summary>
        /// A value as the host prints it: NULL, a time as "yyyy-MM-dd HH:mm:ss", xml as its text.
        /// </summary>
        public static string Text(object value)
        {
            if (value == null || value is INullable && ((INullable)value).IsNull)
                return "NULL";
            if (value is SqlDateTime)
                return ((SqlDateTime)value).Value.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            if (value is SqlXml)
                return ((SqlXml)value).Value;
            return value.ToString();
        }
    }

    /// <summary>
    /// The rows of a table function under its TableDefinition's column names.
    /// </summary>
    public class Table
    {
        public readonly string[] columns;
        public readonly List<object[]> rows = new List<object[]>();

        public Table(string[] columns)
        {
            this.columns = columns;
        }

        public object this[int row, string column]
        {
            get
            {
                int index = Array.IndexOf(columns, column);
                if (index < 0)
                    throw new Exception("Invalid column name " + column);
                return rows[row][index];
            }
        }
    }
}
