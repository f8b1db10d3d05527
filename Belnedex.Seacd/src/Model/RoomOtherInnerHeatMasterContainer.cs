/*
 * Loads the master list for other internal heat from the "R03" sheet of an embedded Excel
 * workbook. LoadData creates the container and AddResource fills it. ReadOtherInnerHeatMaster adds
 * a direct-input entry, then one RoomOtherInnerHeatMaster per row with Name and StandardPower. The
 * sheet's column infos are stored with the first two bound to those properties.
 */
using C1.WPF.Excel;
using Belnedex.CommonEntity;
using Belnedex.Seacd.Logic;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using static Belnedex.Seacd.Model.ModelConstants;
using Belnedex.DoRecord;

namespace Belnedex.Seacd.Model
{	
	[DataContract]
	public class RoomOtherInnerHeatMasterContainer : EntityContainer<DoRecordUidList<RoomOtherInnerHeatMaster>, RoomOtherInnerHeatMaster>
	{	
		public RoomOtherInnerHeatMasterContainer()
		{
			this.Initialize(default(StreamingContext));
		}

		private void Initialize(StreamingContext context)
		{
			
		}
		
		[OnDeserializing]
		private void OnDeserializing(StreamingContext context)
		{
			Initialize(context);
		}
		
		[OnDeserialized]
		private void OnDeserialized(StreamingContext context)
		{
			
		}		

		private const string embeddedResourceName = ".Resource.Excel.RoomOtherInnerHeatConstants.xlsx";

		public IEnumerable<ColumnInfo> ColumnInfoList { get; private set; }

		public static IList<ColumnInfo> LoadColumnInfoList(XLSheet sheet)
		{
			IList<ColumnInfo> columnInfoList = C1WpfTools.LoadColumnInfos(sheet);
			columnInfoList[0].PropName = "Name";
			// Unlike the lighting container, every returned column info is kept; only the first
			// two get property names.
			columnInfoList[1].PropName = "StandardPower";
			return columnInfoList;
		}

		public static RoomOtherInnerHeatMasterContainer LoadData(StabroNumbers stabroNumber)
		{
			RoomOtherInnerHeatMasterContainer container = new RoomOtherInnerHeatMasterContainer();
			// Every call builds and fills a fresh container, so entries are not shared between
			// loads.
			AddResource(container, stabroNumber);
			return container;
		}

		private static void AddResource(RoomOtherInnerHeatMasterContainer container, StabroNumbers stabroNumber)
		{
			var stream = ResourceTools.GetEmbeddedResourceStream(embeddedResourceName);
			var book = new C1XLBook();
			book.Load(stream);

			XLSheet sheet = null;

			sheet = book.Sheets["R03"];

			ReadOtherInnerHeatMaster(container, sheet);

			container.ColumnInfoList = LoadColumnInfoList(sheet);
		}

		private static void ReadOtherInnerHeatMaster(RoomOtherInnerHeatMasterContainer container, XLSheet sheet)
		{			
			container.Items.Add(new RoomOtherInnerHeatMaster() { Name = "(直接入力)", IsDirectInput = true });
			// Row 0 is skipped, reading stops at the first blank name cell, and an empty power
			// cell converts to 0.
			for (int iRow = 1; iRow < sheet.Rows.Count; iRow++)
			{
				if (string.IsNullOrWhiteSpace(sheet[iRow, 0].Text))
				{
					break;
				}
				var item = new RoomOtherInnerHeatMaster();
				item.Name = sheet[iRow, 0].Text;
				item.StandardPower = Convert.ToDecimal(sheet[iRow, 1].Value);
				container.Items.Add(item);
			}
		}
	}
}
