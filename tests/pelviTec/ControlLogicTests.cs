using System;
using System.Collections.Generic;
using System.Data;
using System.Threading;
using pelviTec.controls.smart.smartListView.providers;
using pelviTec.converters;
using Xunit;

namespace Tests.pelviTec
{
	/// <summary>The logic of the WPF part 005 that loads without WPF: list providers, binding strings.</summary>
	public class ControlLogicTests
	{
		[Fact]
		public void ProviderObjects_ReadsRangesOfEachListKind()
		{
			var lList = new List<string> { "a", "b", "c", "d", "e" };
			var lProvider = new Provider_Objects(lList, 99, 0);

			// the preset count is answered, not the list's size
			Assert.Equal(99, lProvider.FetchCount());
			// the end is capped at the list's size; a negative start reads from 0 with the count unchanged
			Assert.Equal(new object[] { "d", "e" }, lProvider.FetchRange(3, 10));
			Assert.Equal(new object[] { "a", "b" }, lProvider.FetchRange(-3, 2));
			Assert.Empty(lProvider.FetchRange(5, 2));

			Assert.Equal(new object[] { 2, 3 }, new Provider_Objects(new[] { 1, 2, 3 }, 3, 0).FetchRange(1, 5));

			DataTable lTable = new DataTable();
			lTable.Columns.Add("x");
			lTable.Rows.Add("r0");
			lTable.Rows.Add("r1");
			IList<object> lRows = new Provider_Objects(lTable.Rows, 2, 0).FetchRange(1, 1);
			Assert.Equal("r1", ((DataRow)lRows[0])["x"]);

			Assert.Empty(new Provider_Objects(null, 0, 0).FetchRange(0, 10));
		}

		[Fact]
		public void AsyncVirtualizingCollection_LoadsCountAndPagesFromTheProvider()
		{
			var lList = new List<string>();
			for (int i = 0; i < 25; i++)
				lList.Add("item" + i);
			var lCollection = new AsyncVirtualizingCollection<object>(new Provider_Objects(lList, lList.Count, 100), 10, 30000);
			int lResets = 0;
			lCollection.CollectionChanged += (s, e) => Interlocked.Increment(ref lResets);

			// count and items are fetched in the background: the count is 0 until it arrives
			Assert.True(lCollection.Count == 0);
			Assert.True(SpinWait.SpinUntil(() => lCollection.Count == 25, 5000));
			Assert.True(SpinWait.SpinUntil(() => "item21".Equals(lCollection[21]), 5000));
			Assert.Equal("item24", lCollection[24]);
			Assert.True(SpinWait.SpinUntil(() => lResets >= 2, 5000));
		}

		[Fact]
		public void BindingString_SplitsPathConverterAndParameter()
		{
			string lPath, lClass, lParameter;

			ICustomConverterHandler.ParseBindingString("Title, ExtractorClass=pelviTec.converters.ICustomConverter_GlobalObjectAttribute, ExtractorParameter=fr", out lPath, out lClass, out lParameter);
			Assert.Equal("Title", lPath);
			Assert.Equal("pelviTec.converters.ICustomConverter_GlobalObjectAttribute", lClass);
			Assert.Equal("fr", lParameter);

			ICustomConverterHandler.ParseBindingString("[Name]", out lPath, out lClass, out lParameter);
			Assert.Equal("[Name]", lPath);
			Assert.Null(lClass);
			Assert.Null(lParameter);
		}
	}
}
