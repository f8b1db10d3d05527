/*
 * Loads the lighting master list from the "R03" sheet of an embedded Excel workbook.
 * ReadRoomLightingMaster first adds two flagged entries, direct input and calculation from power,
 * which GetLightingMaster finds by flag. It then adds one entry per data row. LoadColumnInfoList
 * names the first two column infos, and LoadData keeps only those two.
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
	public class RoomLightingMasterContainer : EntityContainer<DoRecordUidList<RoomLightingMaster>, RoomLightingMaster>
	{	
		public RoomLightingMasterContainer()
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

		private const string embeddedResourceName = ".Resource.Excel.RoomLightingConstants.xlsx";

		public IEnumerable<ColumnInfo> ColumnInfoList { get; private set; }

		public static IList<ColumnInfo> LoadColumnInfoList(XLSheet sheet)
		{
			IList<ColumnInfo> columnInfoList = C1WpfTools.LoadColumnInfos(sheet);
			columnInfoList[0].PropName = "Name";
			columnInfoList[1].PropName = "StandardIllumination";
			return columnInfoList;
		}

		public static RoomLightingMasterContainer LoadData(StabroNumbers stabroNumber)
		{
			RoomLightingMasterContainer container = new RoomLightingMasterContainer();

			var stream = ResourceTools.GetEmbeddedResourceStream(embeddedResourceName);
			var book = new C1XLBook();
			book.Load(stream);

			XLSheet sheet = null;

			sheet = book.Sheets["R03"];

			ReadRoomLightingMaster(container, sheet);

			var ci = LoadColumnInfoList(sheet);
			// Only the Name and StandardIllumination columns are exposed, even though the data
			// rows also fill the standard powers.
			container.ColumnInfoList = new ColumnInfo[] { ci[0], ci[1] };
			return container;
		}

		private static void ReadRoomLightingMaster(RoomLightingMasterContainer container, XLSheet sheet)
		{
			container.Items.Add(new RoomLightingMaster() { Name = "(直接入力)", IsDirectInput = true });
			container.Items.Add(new RoomLightingMaster() { Name = "(消費電力より算出入力)", IsClacByPower = true });
			// Data starts at row 2, so the first two rows are not read, and the loop ends at the
			// first blank name cell.
			for (int iRow = 2; iRow < sheet.Rows.Count; iRow++)
			{
				if (string.IsNullOrWhiteSpace(sheet[iRow, 0].Text))
				{
					break;
				}
				var item = new RoomLightingMaster();
				item.Name = sheet[iRow, 0].Text;
				item.StandardIllumination = Convert.ToDecimal(sheet[iRow, 1].Value);
				// Sheet columns 2 to 6 go to form-type slots 4, 5, 1, 2 and 3 in that order. Slot
				// 0 is never filled and stays null, and LightingFormTypes needs at least six
				// values. Elements are written in place, bypassing DoRecordServer.
				item.StandardPowers[4] = Convert.ToDecimal(sheet[iRow, 2].Value);
				item.StandardPowers[5] = Convert.ToDecimal(sheet[iRow, 3].Value);
				item.StandardPowers[1] = Convert.ToDecimal(sheet[iRow, 4].Value);
				item.StandardPowers[2] = Convert.ToDecimal(sheet[iRow, 5].Value);
				item.StandardPowers[3] = Convert.ToDecimal(sheet[iRow, 6].Value);
				container.Items.Add(item);
			}
		}
	}
}
