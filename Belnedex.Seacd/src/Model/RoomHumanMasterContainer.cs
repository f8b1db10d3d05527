/*
 * Loads the occupant master list from an embedded Excel workbook. LoadData reads the first sheet
 * twice. ReadRoomHumanMaster turns its rows into RoomHumanMaster items after a leading
 * direct-input entry. LoadColumnInfoList takes that sheet's column descriptions and binds the
 * first five to entry properties in the same order as the data columns.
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
	public class RoomHumanMasterContainer : EntityContainer<DoRecordUidList<RoomHumanMaster>, RoomHumanMaster>
	{	
		public RoomHumanMasterContainer()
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

		private const string embeddedResourceName = ".Resource.Excel.RoomHumanConstants.xlsx";

		public IEnumerable<ColumnInfo> ColumnInfoList { get; private set; }

		public static IList<ColumnInfo> LoadColumnInfoList(XLSheet sheet)
		{
			IList<ColumnInfo> columnInfoList = C1WpfTools.LoadColumnInfos(sheet);
			// Assumes the sheet yields at least five column infos; fewer throws when indexing.
			columnInfoList[0].PropName = "Work";
			columnInfoList[1].PropName = "Example";
			columnInfoList[2].PropName = "Temperature";
			columnInfoList[3].PropName = "ValueSH";
			columnInfoList[4].PropName = "ValueLH";
			return columnInfoList;
		}

		public static RoomHumanMasterContainer LoadData()
		{
			RoomHumanMasterContainer container = new RoomHumanMasterContainer();
			
			var stream = ResourceTools.GetEmbeddedResourceStream(embeddedResourceName);
			var book = new C1XLBook();
			book.Load(stream);

			ReadRoomHumanMaster(container, book.Sheets[0]);

			container.ColumnInfoList = LoadColumnInfoList(book.Sheets[0]);
			return container;
		}

		private static void ReadRoomHumanMaster(RoomHumanMasterContainer container, XLSheet sheet)
		{			
			container.Items.Add(new RoomHumanMaster() { Work = "(直接入力)", Name = "(直接入力)", IsDirectInput = true });
			// Row 0 is not read as data, and reading stops at the first row with a blank first
			// cell, so rows after a gap are ignored.
			for (int iRow = 1; iRow < sheet.Rows.Count; iRow++)
			{
				if (string.IsNullOrWhiteSpace(sheet[iRow, 0].Text))
				{
					break;
				}
				var item = new RoomHumanMaster();
				item.Work = sheet[iRow, 0].Text;
				item.Example = sheet[iRow, 1].Text;
				// Convert.ToDecimal turns an empty cell (null Value) into 0 and throws on
				// non-numeric text.
				item.Temperature = Convert.ToDecimal(sheet[iRow, 2].Value);
				item.ValueSH = Convert.ToDecimal(sheet[iRow, 3].Value);
				item.ValueLH = Convert.ToDecimal(sheet[iRow, 4].Value);
				// For example, Work "A", Example "B" and Temperature 26 give the Name "A B 26℃".
				// GetHumanMaster matches on this composed string.
				item.Name = item.Work + " " + item.Example + " " + item.Temperature.ToString() + "℃";
				container.Items.Add(item);
			}
		}
	}
}
