/*
 * Exercises the DataTable helpers of JaltaLio.DataAccess and the tracing attributes on data-access
 * contracts. The first tests turn a list of objects or a single value into tables and rows, and
 * move tables from one DataSet into another. A DataTable subclass checks that DataAccessRow can be
 * built from a DataRowBuilder. The last tests read TracingParameterSetAttribute and
 * TracingParameterReplaceAttribute by reflection from interface methods.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using JaltaLio.DataAccess;
using JaltaLio.Tracing;
using Xunit;

namespace JaltaLio.Tests.DataAccess
{
    public class DataAccessCacheExtensionsTests
    {
        class Item
        {
            public int Id { get; set; }
            public int? ParentId { get; set; }
            public string Name { get; set; }
        }

        [Fact]
        public void ListBecomesTableWithNullableColumnsAndDBNull()
        {
            // The second item leaves ParentId and Name unset, so it covers the null case of both a
            // nullable value property and a reference property.
            var table = new List<Item> { new Item { Id = 1, ParentId = 7, Name = "a" }, new Item { Id = 2 } }.ToDataTable();

            Assert.Equal(new[] { "Id", "ParentId", "Name" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // The column takes the underlying int, not int?, because DataColumn cannot hold
            // Nullable types; a null becomes DBNull in the row instead.
            Assert.Equal(typeof(int), table.Columns["ParentId"].DataType);
            Assert.Equal(7, table.Rows[0]["ParentId"]);
            Assert.Equal(DBNull.Value, table.Rows[1]["ParentId"]);
            Assert.Equal(DBNull.Value, table.Rows[1]["Name"]);
        }

        [Fact]
        public void SingleValueBecomesValueColumnRowInTheNamedTable()
        {
            // A bare value gets a single column named Value, and the argument names the table.
            var row = 42.ToDataRow("Result");

            Assert.Equal("Result", row.Table.TableName);
            Assert.Equal(42, row["Value"]);
            // An empty sequence yields null rather than a row.
            Assert.Null(Enumerable.Empty<Item>().ToDataRow());
        }

        [Fact]
        public void AddDataTablesMovesTablesNamedByPositionAndANullRowAddsAnEmptyTable()
        {
            var from = new DataSet();
            from.Tables.Add("t0");
            from.Tables.Add("t1");
            var into = new DataSet();

            // The name given replaces only the first table's name, so t1 keeps its own; both
            // tables leave from, because a DataTable can belong to only one DataSet.
            into.AddDataTables(from, "First");
            // A null row still adds a table, empty and named None, after the moved ones.
            into.AddDataTables((DataRow)null, "None");

            Assert.Empty(from.Tables);
            Assert.Equal(new[] { "First", "t1", "None" }, into.Tables.Cast<DataTable>().Select(t => t.TableName));
        }

        class DataAccessTable : DataTable
        {
            /// <summary>
            /// NewRow goes through NewRowFromBuilder, so this override is what makes the table
            /// produce DataAccessRow instances.
            /// </summary>
            protected override DataRow NewRowFromBuilder(DataRowBuilder builder) => new DataAccessRow(builder);
        }

        [Fact]
        public void ATableMakesDataAccessRowsFromItsBuilder()
        {
            var table = new DataAccessTable();
            table.Columns.Add("Id", typeof(int));

            var row = table.NewRow();
            row["Id"] = 5;
            table.Rows.Add(row);

            Assert.IsType<DataAccessRow>(table.Rows[0]);
            Assert.Equal(5, table.Rows[0]["Id"]);
        }

        [Fact]
        public void ClinicalSurgeryInsertTracesTheNewIdAsTheSurgery()
        {
            var set = typeof(IClinicalSurgeries).GetMethod("Insert").GetCustomAttribute<TracingParameterSetAttribute>();

            Assert.Equal(TracingParameter.CurrentClinicalSurgerieId, set.TracingParameter);
        }

        [Theory]
        [InlineData(typeof(IPatientChargeDetail), "InsertGiftCard")]
        [InlineData(typeof(IPatientInsurance), "Delete")]
        [InlineData(typeof(IPatientPreCertificationCommunications), "Insert")]
        public void EachTracedParameterIsAParameterOfItsMethod(Type contract, string method)
        {
            var traced = contract.GetMethod(method);

            // Each replace attribute's Parameter must match a parameter name exactly, so renaming
            // a parameter without updating its attribute fails here; a method with no such
            // attribute passes vacuously.
            foreach (var replace in traced.GetCustomAttributes<TracingParameterReplaceAttribute>())
                Assert.Contains(replace.Parameter, traced.GetParameters().Select(p => p.Name));
        }
    }
}
