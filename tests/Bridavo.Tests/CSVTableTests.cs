/*
 * Checks CSVTable parsing: the first line gives column types, the second gives property names, and
 * each later line becomes one row object. Header lines of different lengths are rejected, and
 * point decimals read the same under a comma-decimal culture.
 */
using System;
using System.Globalization;
using MelmeRa;
using MelmeRa.CSVData;
using Xunit;

namespace Bridavo.Tests
{
	public class CSVTableTests
	{
		[Fact]
		public void ParseCSVFromResource_FillsRowsByPropertyName()
		{
			var table = new CSVTable<StageTable>();
			table.ParseCSVFromResource("CSV/TestStage");
			Assert.Equal(2, table.list.Count);
			Assert.Equal(2, table.list[1].ID);
			Assert.Equal("Cave", table.list[1].Name);
		}

		[Fact]
		public void ParseCSV_TypeAndNameLinesOfOtherLengths_Throws()
		{
			var table = new CSVTable<StageTable>();
			Assert.Throws<CSVDatabaseException>(() => table.ParseCSVFromResource("CSV/TestBroken"));
		}

		[Fact]
		public void ParseCSV_OnACommaDecimalLocale_ReadsPointDecimals()
		{
			OnACommaDecimalDevice(() =>
			{
				var table = new CSVTable<AbilityTable>();
				table.ParseCSV("int,text,text,float,float,float\nID,Name,Tag,Value1,Value2,Value3\n1,Guard,Guard,0.5,1.25,2\n");
				Assert.Equal(0.5f, table.list[0].Value1);
				Assert.Equal(1.25f, table.list[0].Value2);
			});
		}

		/// <summary>Runs the action with the current culture of a device that writes 0,5 and groups thousands with '.'.</summary>
		internal static void OnACommaDecimalDevice(Action action)
		{
			// InvariantCulture is read-only, so a writable clone is changed instead.
			CultureInfo device = (CultureInfo)CultureInfo.InvariantCulture.Clone();
			device.NumberFormat.NumberDecimalSeparator = ",";
			device.NumberFormat.NumberGroupSeparator = ".";
			CultureInfo old = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = device;
			try
			{
				action();
			}
			finally
			{
				// Restored in finally so a failing assertion does not leave the altered culture in
				// place for later tests.
				CultureInfo.CurrentCulture = old;
			}
		}
	}
}
