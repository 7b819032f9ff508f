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
	}
}
