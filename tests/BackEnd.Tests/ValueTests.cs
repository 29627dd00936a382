/*
 * Checks DraveNia's value UDTs and its as* table functions. Stored does what SQL Server does when
 * it keeps a UDT: it writes the value through IBinarySerialize.Write into memory and reads it into
 * a fresh instance, so any assertion on a stored value proves that the field survived the round
 * trip. D13 signs in on its own connection 60, takes objectref 1's attribute values from
 * getObjectref, and expands each one with the matching as* function. The other tests build values
 * directly and call functions without signing in.
 */
using System;
using System.Data.SqlTypes;
using System.IO;
using System.Linq;
using DraveNia;
using Microsoft.SqlServer.Server;
using SqlServerStub;
using VelmeFen.EvverexAdministratorService;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>
    /// The SQL jobs D13 and D14: DraveNia's value functions and user-defined types as SQL Server
    /// uses them, storing each value through Write and Read.
    /// </summary>
    public class ValueTests
    {
        /// <summary>
        /// What SQL Server does with a UDT value that it keeps: Write it and Read it back.
        /// </summary>
        static T Stored<T>(T value) where T : IBinarySerialize, new()
        {
            MemoryStream stream = new MemoryStream();
            value.Write(new BinaryWriter(stream));
            // Without rewinding, Read would start at the end of what Write produced and hit the
            // end of the stream.
            stream.Position = 0;
            // The new() constraint lets a blank instance be made before Read fills it, as SQL
            // Server does.
            T stored = new T();
            stored.Read(new BinaryReader(stream));
            return stored;
        }

        /// <summary>
        /// Each row gives an attribute code of objectref 1, the as* function for its kind, a column
        /// and the expected text. Multiple rows are joined with commas, so "12,30" means the int
        /// attribute expands into two rows, 12 and 30. The org attribute appears twice: once as
        /// organizations and once read as strings, which gives its name.
        /// </summary>
        [Theory]
        [InlineData("org", "asOrganizations", "shortname", "GLX")]
        [InlineData("user", "asUsers", "description", "Bob Builder")]
        [InlineData("group", "asGroups", "name", "Administrators")]
        [InlineData("classificator", "asClassificators", "code", "north")]
        [InlineData("department", "asDepartments", "data_one", "floor 2")]
        [InlineData("job", "asJobs", "code", "manager")]
        [InlineData("parent", "asObjectrefs", "description", "Order 2")]
        [InlineData("file", "asFiles", "size", "2048")]
        [InlineData("int", "asIntegers", "value", "12,30")]
        [InlineData("real", "asDecimals", "value", "1500.50")]
        [InlineData("time", "asDateTimes", "value", "2020-07-01 18:00:00")]
        [InlineData("note", "asStrings", "value", "Back door")]
        [InlineData("org", "asStrings", "value", "Globex")]
        public void D13_AsFunctionsGiveTheRowsOfAValue(string code, string function, string column, string expected)
        {
            // Connection 60 keeps this test's session apart from the 51 that DraveNiaTests uses.
            // Logging out in finally matters because every InlineData row logs in on 60 again, and
            // a second login on a signed-in connection throws.
            Replacement.Start();
            Host.Spid = 60;
            Host.Call("login", "admin", "secret");
            try
            {
                // The attributerefs column holds an AttributerefsSimple UDT; Item(code).value is
                // the Value that the as* function takes.
                AttributerefsSimple attributerefs = (AttributerefsSimple)((Table)Host.Call("getObjectref", 1))[0, "attributerefs"];
                Table rows = (Table)Host.Call(function, attributerefs.Item(code).value);
                Assert.Equal(expected, String.Join(",", DraveNiaTests.Column(rows, column)));
                // File rows carry their parts as a FileConsistsSimple UDT in the consist column,
                // and asFileConsists expands it into one row per part.
                if (function == "asFiles")
                {
                    FileConsistsSimple consist = (FileConsistsSimple)rows[0, "consist"];
                    Assert.Equal(new[] { "page1.png", "page2.png" }, DraveNiaTests.Column(Host.Call("asFileConsists", consist), "name"));
                }
            }
            finally
            {
                Host.Call("logout");
            }
        }

        [Fact]
        public void D14_ValueOfEveryKindSurvivesWriteAndRead()
        {
            // The ten elements are one of each record kind, a decimal, and a date string in
            // yyyy-MM-dd HH:mm:ss form. After Write and Read, each index is read with the accessor
            // for its kind.
            Value value = Stored(new Value(new object[] {
                new OrganizationSimpleSoap { id = "1", code = "acme", name = "Acme", shortname = "A" },
                new UserSimpleSoap { id = "2", login = "bob", email = "", firstname = "", middlename = "", lastname = "", description = "Bob" },
                new GroupSimpleSoap { id = "3", code = "g", name = "Group", data_one = "", data_two = "", data_three = "" },
                new ClassificatorSimpleSoap { id = "4", pid = "0", code = "c", name = "Class", data_one = "", data_two = "", data_three = "" },
                new DepartmentSimpleSoap { id = "5", code = "d", name = "Dep", data_one = "", data_two = "", data_three = "" },
                new JobSimpleSoap { id = "6", pid = "1", code = "j", name = "Job", data_one = "", data_two = "", data_three = "" },
                new ObjectrefSimpleSoap { id = "7", pid = "0", defid = "8", description = "Ref", flags = "0" },
                new FileSimpleSoap { id = "9", vid = "1", nowname = "a.txt", revcode = "", revname = "", revdata = "", isdeleted = "0", size = "3",
                    consist = new[] { new FileConsistSimpleSoap { id = "1", name = "part", revcode = "", revname = "", revdata = "" } } },
                1.25m,
                "2020-01-02 03:04:05" }));

            Assert.Equal(10, value.count.Value);
            Assert.Equal("Acme", value.AsOrganization(0).name.Value);
            Assert.Equal("bob", value.AsUser(1).login.Value);
            Assert.Equal("Group", value.AsGroup(2).name.Value);
            Assert.Equal("Class", value.AsClassificator(3).name.Value);
            Assert.Equal("Dep", value.AsDepartment(4).name.Value);
            // Ids arrive as strings in the records and come back as numbers, so pid "1" reads as 1
            // and defid "8" as 8.
            Assert.Equal(1, value.AsJob(5).pid.Value);
            Assert.Equal(8, value.AsObjectref(6).defid.Value);
            // The file's nested consist list survives the round trip, and its first part keeps its
            // name.
            Assert.Equal("part", value.AsFile(7).consist.Item(0).name.Value);
            Assert.Equal(1.25m, value.AsDecimal(8).Value);
            Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5), value.AsDateTime(9).Value);
            // AsString also works on a decimal element and prints 1.25 as "1.25".
            Assert.Equal("1.25", value.AsString(8).Value);
            Assert.True(Stored(Value.Null).IsNull);
        }

        [Fact]
        public void ValueRefusesTheWrongKindAndIndex()
        {
            // Index 0 holds a string and index 1 a decimal. An accessor of the wrong kind is
            // refused with "Invalid value!", and AsInteger is refused even on the decimal 2.5.
            Value value = new Value(new object[] { "abc", 2.5m });
            Assert.Equal("Invalid value!", Assert.Throws<Exception>(() => value.AsOrganization(0)).Message);
            Assert.Equal("Invalid value!", Assert.Throws<Exception>(() => value.AsInteger(1)).Message);
            Assert.Equal("Invalid value!", Assert.Throws<Exception>(() => value.AsDecimal(0)).Message);
            // Index 2 equals the count and -1 is below zero, so both are outside the list and get
            // the range message, whatever accessor is used.
            Assert.Equal("Index out of range!", Assert.Throws<Exception>(() => value.AsString(2)).Message);
            Assert.Equal("Index out of range!", Assert.Throws<Exception>(() => value.AsFile(-1)).Message);
            // The as* functions quote the text that failed to parse in their messages.
            Assert.Equal("Invalid int value 'abc'!", Assert.Throws<Exception>(() => Host.Call("asIntegers", value)).Message);
            Assert.Equal("Invalid datetime value 'abc'!", Assert.Throws<Exception>(() => Host.Call("asDateTimes", value)).Message);
            // The ISO form with a T separator is refused, unlike the space-separated form that D14
            // reads.
            Assert.Equal("Invalid datetime value '2020-01-02T03:04:05'!",
                Assert.Throws<Exception>(() => new Value(new object[] { "2020-01-02T03:04:05" }).AsDateTime(0)).Message);
        }

        [Fact]
        public void D14_Attributes()
        {
            // A null SqlString, an empty string and Create("null") all give a null Attributes.
            Assert.True(Attributes.Parse(SqlString.Null).IsNull);
            Assert.True(Attributes.Parse("").IsNull);
            Assert.True(Attributes.Create("null").IsNull);

            // Parse splits on commas. Adding the "b" that is already present does not duplicate
            // it, so adding b and c gives "a,b,c", with c at index 2.
            Attributes attributes = Stored(Attributes.Parse("a,b"));
            attributes.Add("b");
            attributes.Add("c");
            Assert.Equal("a,b,c", Stored(attributes).ToString());
            Assert.Equal(2, attributes.IndexOf("c").Value);
            Assert.True(attributes.Contains("a").Value);
            // Removing "a" leaves b,c, and RemoveAt(0) then drops b, leaving only c.
            attributes.Remove("a");
            attributes.RemoveAt(0);
            Assert.Equal(new[] { "c" }, attributes.ToArray());
            Assert.Equal("Value 'x' not found in attributes!", Assert.Throws<Exception>(() => attributes.Remove("x")).Message);
            attributes.Clear();
            // A stored null Attributes still yields an empty array rather than throwing.
            Assert.Empty(Stored(Attributes.Null).ToArray());
        }

        [Fact]
        public void D14_KeyValuesPairs()
        {
            // The text is split at the colon into key "org" and values "1,2"; the values stay as
            // one comma-separated string. Text with no colon is refused.
            KeyValuesPair pair = Stored(KeyValuesPair.Parse("org:1,2"));
            Assert.Equal("org", pair.key.Value);
            Assert.Equal("1,2", pair.values.Value);
            Assert.True(KeyValuesPair.Parse("").IsNull);
            Assert.Equal("Invalid string value of KeyValuesPair! Must be in key:values format.",
                Assert.Throws<Exception>(() => KeyValuesPair.Parse("org")).Message);

            KeyValuesPairs pairs = Stored(KeyValuesPairs.Create());
            pairs.Add("org", "1,2");
            pairs.Add("note", "x");
            pairs = Stored(pairs);
            // Adding to an existing key appends to its values ("1,2" plus "3" gives "1,2,3") and
            // keeps the pair at index 0 instead of adding a third pair.
            pairs.Add("org", "3");
            Assert.Equal(0, pairs.IndexOfKey("org").Value);
            Assert.Equal("note", pairs.ItemByIndex(1).key.Value);
            Assert.Equal("1,2,3", pairs.ItemByKey("org").values.Value);
            Assert.True(pairs.ItemByKey("none").IsNull);
            // ToArray splits each pair's value text into an array, giving 1, 2 and 3.
            KeyValuesPairSoap[] soap = pairs.ToArray();
            Assert.Equal(new[] { "1", "2", "3" }, soap[0].values);
            pairs.RemoveAt(0);
            Assert.Equal("note:x", pairs.ToString());
            // After RemoveAt(0) only one pair is left, so index 1 is now out of range.
            Assert.Equal("Index out of range!", Assert.Throws<Exception>(() => pairs.ItemByIndex(1)).Message);
            Assert.Empty(KeyValuesPairs.Null.ToArray());
        }

        [Fact]
        public void D14_AttributerefsItemOfAnUnknownCodeIsNull()
        {
            // Item renders a known code as code:values. An unknown code gives a null item, not an
            // exception.
            AttributerefsSimple attributerefs = Stored(new AttributerefsSimple(new[] {
                new AttributerefSimpleSoap { code = "note", values = new object[] { "x" } } }));
            Assert.Equal("note:x", attributerefs.Item("note").ToString());
            Assert.True(attributerefs.Item("none").IsNull);
            Assert.Equal("2:open:Open", Stored(new StatusSimple(new StatusSimpleSoap { id = "2", code = "open", name = "Open" })).ToString());
            // A status with no name prints with a trailing colon, and it prints the same way after
            // Write and Read.
            StatusSimple closed = new StatusSimple(new StatusSimpleSoap { id = "3", code = "closed" });
            Assert.Equal("3:closed:", closed.ToString());
            Assert.Equal("3:closed:", Stored(closed).ToString());
            Assert.True(Stored(StatusSimple.Null).IsNull);
        }

        /// <summary>
        /// SQL Server keeps an empty list as it keeps any other: what it reads back stays usable.
        /// </summary>
        [Fact]
        public void EmptyListsStayUsableAfterWriteAndRead()
        {
            // A list written with zero entries reads back as a list that can still be searched and
            // printed, giving an empty string.
            AttributerefsSimple attributerefs = Stored(new AttributerefsSimple(new AttributerefSimpleSoap[0]));
            Assert.True(attributerefs.Item("note").IsNull);
            Assert.Equal("", attributerefs.ToString());

            Assert.Equal("", Stored(new FileConsistsSimple(new FileConsistSimpleSoap[0])).ToString());

            Assert.True(Stored(KeyValuesPairs.Create()).ItemByKey("org").IsNull);

            // A cleared Attributes, after a round trip, still accepts Add.
            Attributes attributes = Attributes.Parse("a");
            attributes.Clear();
            attributes = Stored(attributes);
            attributes.Add("b");
            Assert.Equal("b", attributes.ToString());
        }
    }
}
