/*
 * Exercises the data layer against the SQL Server database named by the SqlServerConnectionString
 * setting. The attributed classes map objects to rows: DbEntity names the table, DbEntityField
 * names a column, and DbEntityFieldsContainer pulls a nested object's fields into the same row.
 * SqlDbHelper runs statements, procedures, scalars and readers. DbEngine inserts and reads
 * entities through those mappings, and DataSetHelper reads DataTables and inserts their rows all
 * or none. The shared People and Visits tables are created only if absent, so the tests that use
 * them either filter by a fresh value or clear the table first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using IxdeRio.Core.Data;
using IxdeRio.Core.Data.ADO;
using IxdeRio.Core.Data.Abstraction;
using IxdeRio.Core.Data.Abstraction.Reflection.Attributes;
using IxdeRio.Core.Data.Extensions;
using Xunit;

namespace IxdeRio.Core.Tests
{
    /// <summary>
    /// Maps to the People table; each property's attribute names the column it is written to and
    /// read from.
    /// </summary>
    [DbEntity("People")]
    public class Person
    {
        [DbEntityField("Id")] public int Id { get; set; }
        [DbEntityField("Name")] public string Name { get; set; }
        [DbEntityField("Born")] public DateTime Born { get; set; }
        [DbEntityField("Active")] public bool Active { get; set; }
        /// <summary>
        /// The long, short and byte[] properties check that bigint, smallint and varbinary
        /// round-trip without narrowing.
        /// </summary>
        [DbEntityField("Visits")] public long Visits { get; set; }
        [DbEntityField("Level")] public short Level { get; set; }
        [DbEntityField("Photo")] public byte[] Photo { get; set; }
        /// <summary>
        /// City and Zip are columns of the People row itself, not of a table of their own.
        /// </summary>
        [DbEntityFieldsContainer] public Address Address { get; set; }
    }

    public class Address
    {
        [DbEntityField("City")] public string City { get; set; }
        [DbEntityField("Zip")] public string Zip { get; set; }
    }

    [DbEntity("Visits")]
    public class Visit
    {
        [DbEntityField("Id")] public int Id { get; set; }
        /// <summary>
        /// Nullable, so a missing value is written as NULL and read back as null.
        /// </summary>
        [DbEntityField("Minutes")] public int? Minutes { get; set; }
        [DbEntityFieldsContainer] public Room Room { get; set; }
    }

    public class Room
    {
        [DbEntityField("RoomName")] public string Name { get; set; }
        // Another database entity: its fields are not the visit's.
        [DbEntityFieldsContainer] public Person Host { get; set; }
    }

    /// <summary>
    /// Has a mapped field but no DbEntity attribute, which DbEngine rejects.
    /// </summary>
    public class NotAnEntity
    {
        [DbEntityField("Id")] public int Id { get; set; }
    }

    // SqlDbHelper, DataSetHelper and DbEngine against the SQL Server stand-in that tests/run.sh starts.
    public class SqlServerDataTests
    {
        /// <summary>
        /// Read from the same assembly config file as the site's URL.
        /// </summary>
        static readonly string ConnectionString = ExampleSiteTests.Setting("SqlServerConnectionString");

        static string NewTable(string columns)
        {
            // A fresh name on each call, "T" plus 32 hex digits, keeps tables from separate runs
            // apart; the N format has no hyphens, so the name stays a valid identifier.
            string table = "T" + Guid.NewGuid().ToString("N");
            new SqlDbHelper { ConnectionString = ConnectionString }.ExecuteNonQuery("CREATE TABLE " + table + " (" + columns + ")", CommandType.Text);
            return table;
        }

        [Fact]
        public void SqlDbHelper_CreatesATableAndAProcedureAndReadsRowsBack()
        {
            var helper = new SqlDbHelper { ConnectionString = ConnectionString };
            string table = NewTable("Id int, Name nvarchar(50)");
            // Passing true keeps the connection open after the call, as the next assertion checks.
            Assert.Equal(1, helper.ExecuteNonQuery("INSERT INTO " + table + " (Id, Name) VALUES (@Id, @Name)", CommandType.Text, true,
                new SqlParameter("@Id", 1), new SqlParameter("@Name", "one")));
            Assert.Equal(ConnectionState.Open, helper.Connection.State);
            // Without that flag the command leaves the helper's private connection field closed;
            // the field is read by reflection.
            helper.ExecuteNonQuery("INSERT INTO " + table + " (Id, Name) VALUES (2, 'two'), (3, 'three')", CommandType.Text);
            Assert.Equal(ConnectionState.Closed, ((SqlConnection)typeof(SqlDbHelper).GetField("connection", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(helper)).State);
            helper.ExecuteNonQuery("CREATE PROCEDURE Names" + table + " @MinId int AS SELECT Id, Name FROM " + table + " WHERE Id >= @MinId ORDER BY Id", CommandType.Text);

            // One parameterised row plus two from the multi-row INSERT make 3.
            Assert.Equal(3, helper.ExecuteScalar<int>("SELECT COUNT(*) FROM " + table, CommandType.Text));
            Assert.Equal("two", helper.ExecuteScalar<string>("SELECT Name FROM " + table + " WHERE Id = @Id", CommandType.Text, false, new SqlParameter("@Id", 2)));

            var rows = new List<string>();
            // The procedure keeps rows with Id >= @MinId, so 2 leaves rows 2 and 3 in Id order.
            using (IDataReader reader = helper.GetDataReader("Names" + table, CommandType.StoredProcedure, false, new SqlParameter("@MinId", 2)))
            {
                while (reader.Read()) rows.Add(reader.GetInt32(0) + ":" + reader.GetString(1));
            }
            Assert.Equal(new[] { "2:two", "3:three" }, rows);
        }

        [Fact]
        public void DbEngine_InsertsEntitiesAndGetsThemFromAProcedure()
        {
            // People persists across runs, so earlier rows may remain; the fresh city below is
            // what narrows the lookup to this run's row.
            new SqlDbHelper { ConnectionString = ConnectionString }.ExecuteNonQuery("CREATE TABLE IF NOT EXISTS People (Id int, Name nvarchar(50), Born datetime, Active bit, "
                + "Visits bigint, Level smallint, Photo varbinary(100), City nvarchar(50), Zip varchar(10))", CommandType.Text);
            new SqlDbHelper { ConnectionString = ConnectionString }.ExecuteNonQuery("CREATE PROCEDURE GetPeopleByCity @City nvarchar(50) AS SELECT * FROM People WHERE City = @City", CommandType.Text);
            string city = "City" + Guid.NewGuid().ToString("N");
            var engine = new DbEngine(ConnectionString);

            // Two people are inserted in one call, and only Ann is in the fresh city.
            Assert.True(engine.InsertEntities(new List<Person>
            {
                new Person { Id = 1, Name = "Ann ", Born = new DateTime(1980, 5, 17, 8, 30, 15), Active = true, Visits = 5000000000L, Level = 3,
                             Photo = new byte[] { 1, 2, 3 }, Address = new Address { City = city, Zip = "20100" } },
                new Person { Id = 2, Name = "Bob", Born = new DateTime(1990, 1, 1), Active = false, Visits = 1, Level = 1,
                             Photo = new byte[] { 9 }, Address = new Address { City = "Elsewhere", Zip = "00100" } }
            }));

            // Single fails unless the procedure returns exactly one entity.
            Person ann = engine.GetEntities<Person>("GetPeopleByCity", new DbParameterInfo { Name = "@City", Type = DbType.String, Value = city }).Single();
            Assert.Equal(1, ann.Id);
            // Ann was written with a trailing space and is expected back without it.
            Assert.Equal("Ann", ann.Name);
            Assert.Equal(new DateTime(1980, 5, 17, 8, 30, 15), ann.Born);
            Assert.True(ann.Active);
            // 5000000000 is above int.MaxValue, so passing shows the value kept its full 64-bit
            // width.
            Assert.Equal(5000000000L, ann.Visits);
            Assert.Equal((short)3, ann.Level);
            Assert.Equal(new byte[] { 1, 2, 3 }, ann.Photo);
            Assert.Equal(city, ann.Address.City);
            Assert.Equal("20100", ann.Address.Zip);
            // A query that matches no rows gives null, not an empty sequence.
            Assert.Null(engine.GetEntities<Person>("GetPeopleByCity", new DbParameterInfo { Name = "@City", Type = DbType.String, Value = "Nowhere" }));

            // Assert.Throws matches the exact type, so DbEngine must throw a plain Exception, not
            // a subclass, for a class without DbEntity.
            Assert.Throws<Exception>(() => engine.InsertEntities(new List<NotAnEntity> { new NotAnEntity() }));
            Assert.Throws<Exception>(() => engine.GetEntities<NotAnEntity>("GetPeopleByCity"));
        }

        [Fact]
        public void DbEngine_InsertsNullableAndContainedFieldsByStatementOrProcedure()
        {
            var helper = new SqlDbHelper { ConnectionString = ConnectionString };
            helper.ExecuteNonQuery("CREATE TABLE IF NOT EXISTS Visits (Id int, Minutes int, RoomName nvarchar(50))", CommandType.Text);
            // Clearing Visits makes the three Ids below the whole contents that GetVisits reads
            // back.
            helper.ExecuteNonQuery("DELETE FROM Visits", CommandType.Text);
            helper.ExecuteNonQuery("CREATE PROCEDURE AddVisit @Id int, @Minutes int, @RoomName nvarchar(50) AS INSERT INTO Visits VALUES (@Id, @Minutes, @RoomName)", CommandType.Text);
            helper.ExecuteNonQuery("CREATE PROCEDURE GetVisits AS SELECT * FROM Visits ORDER BY Id", CommandType.Text);
            var engine = new DbEngine(ConnectionString);

            // Without a procedure, DbEngine writes the mapped columns itself; Room.Host is a
            // separate entity, so its Id of 9 is not part of the Visits row.
            Assert.True(engine.InsertEntities(new List<Visit>
            {
                new Visit { Id = 1, Minutes = 30, Room = new Room { Name = "Blue", Host = new Person { Id = 9 } } },
                new Visit { Id = 2, Room = new Room { Name = "Red" } }
            }));
            DbParameterInfo[] parameters =
            {
                new DbParameterInfo { Name = "Id", Type = DbType.Int32 },
                new DbParameterInfo { Name = "Minutes", Type = DbType.Int32 },
                new DbParameterInfo { Name = "RoomName", Type = DbType.String }
            };
            // With a procedure name the insert goes through AddVisit; the parameter infos carry no
            // @ and name the same columns the visit maps.
            Assert.True(engine.InsertEntities(new List<Visit> { new Visit { Id = 3, Minutes = 5, Room = new Room { Name = "Green" } } }, "AddVisit", parameters));

            // Visit 2 had no Minutes, so it reads back null and prints as nothing between the
            // colons.
            Assert.Equal(new[] { "1:30:Blue", "2::Red", "3:5:Green" },
                engine.GetEntities<Visit>("GetVisits").Select(v => v.Id + ":" + v.Minutes + ":" + v.Room.Name));
            // CreateParameterInfo maps a DataColumn's .NET type to a DbType: here byte, decimal,
            // double and Guid map to their namesakes.
            Assert.Equal(new[] { DbType.Byte, DbType.Decimal, DbType.Double, DbType.Guid },
                new[] { typeof(byte), typeof(decimal), typeof(double), typeof(Guid) }.Select(t => new DataColumn("C", t).CreateParameterInfo().Type).ToArray());
        }

        [Fact]
        public void DataSetHelper_ReadsTablesAndInsertsAllRowsOrNone()
        {
            // Id is the primary key, so the third row's repeated Id 1 makes the first insert fail.
            string table = NewTable("Id int PRIMARY KEY, Name nvarchar(50)");
            var rows = new DataTable();
            rows.Columns.Add("Id", typeof(int));
            rows.Columns.Add("Name", typeof(string));
            rows.Rows.Add(1, "one");
            rows.Rows.Add(2, "two");
            rows.Rows.Add(1, "one again");
            DbParameterInfo[] parameters =
            {
                new DbParameterInfo { Name = "Id", Type = DbType.Int32 },
                new DbParameterInfo { Name = "Name", Type = DbType.String }
            };
            string insert = "INSERT INTO " + table + " (Id, Name) VALUES (@Id, @Name)";

            using (var helper = new DataSetHelper(ConnectionString))
            {
                // A false result and an empty table afterwards show the two valid rows were not
                // kept either.
                Assert.False(helper.InsertFromDataTable(insert, rows, parameters));
                Assert.Equal(0, helper.GetDataTable("SELECT * FROM " + table).Rows.Count);

                rows.Rows.RemoveAt(2);
                // AcceptChanges leaves every row Unchanged, which SetAdded requires, so the rows
                // can be marked new again for the second insert.
                rows.AcceptChanges();
                foreach (DataRow row in rows.Rows) row.SetAdded();
                // Copy hands over a separate table, so the rows in the test's own table keep their
                // states.
                Assert.True(helper.InsertFromDataTable(insert, rows.Copy(), parameters));

                DataTable read = helper.GetDataTable("SELECT Id, Name FROM " + table + " ORDER BY Id");
                // Id reads back as int, so GetDataTable keeps the column type from the database.
                Assert.Equal(typeof(int), read.Columns["Id"].DataType);
                Assert.Equal(new[] { "1:one", "2:two" }, read.Rows.Cast<DataRow>().Select(r => r["Id"] + ":" + r["Name"]));
            }
        }
    }
}
