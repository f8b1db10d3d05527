/*
 * Checks that the room IDs in imported V and AC rows match rooms in the project, and decides
 * whether the import stops (中止), needs confirmation (確認) or goes on (正常). CheckRoomUid first stops
 * on empty data or data where no row has a room name. It then collects distinct IDs and stops if
 * none of them resolves to a project room. Otherwise it checks rows one by one, records unmatched
 * IDs in noRoomUidList and adds the affected rows to the message. RemoveNoRoomUidList reads that
 * list, so it depends on CheckRoomUid having got past its early exits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belnedex.EqDataModel;
using Belnedex.Seacd.Logic;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.Import
{
    /// <summary>
    /// メルビム用の集計インポートを行います。
    /// </summary>
    public partial class MelbimSummaryImport
    {
        public ProcessResultKeys CheckRoomUid()
        {
            // Only V rows whose 排気機器名称 entry is false are checked below. The query is lazy and is
            // evaluated again at each foreach.
            var vData =
                from list in vImportList
                where list.Any(item => item.Key == (int)VRegionKeys.排気機器名称 && !((bool)item.Value))
                select list;

            if (vImportList.Count() == 0 &&
                acImportList.Count() == 0)
            {
                OutputMessage = MessageNoAllData;

                return ProcessResultKeys.中止;
            }

            // If every row in both lists lacks a room name, the data is rejected. For example, 3
            // unnamed V rows and 0 AC rows give 3 == 3 and 0 == 0, so the import stops.
            var vCount = vImportList.Count(list => list.Any(item => item.Key == (int)VRegionKeys.室名 && (IsNull(item.Value))));
            var acCount = acImportList.Count(list => list.Any(item => item.Key == (int)AcRegionKeys.室名 && (IsNull(item.Value))));
            if (vImportList.Count() == vCount &&
                acImportList.Count() == acCount)
            {
                OutputMessage = MessageStrangeData;

                return ProcessResultKeys.中止;
            }

            // Holds distinct IDs in first-seen order. Blank V IDs are kept, and each one counts as
            // a miss below, but blank AC IDs are skipped.
            var roomUids = new List<string>();
            foreach (var item in vData)
            {
                var roomUid = ConvertUtilities.ConvertToString(item[(int)VRegionKeys.室ID]);

                if (!roomUids.Contains(roomUid))
                {
                    roomUids.Add(roomUid);
                }
            }

            foreach (var item in acImportList)
            {
                var roomUid = ConvertUtilities.ConvertToString(item[(int)AcRegionKeys.室ID]);

                if (!string.IsNullOrWhiteSpace(roomUid) && !roomUids.Contains(roomUid))
                {
                    roomUids.Add(roomUid);
                }
            }

            int nullCount = 0;
            // For IDs {A, "", B} where only A exists in the project, nullCount is 2. Since 3 != 2,
            // the import continues to the per-row checks.
            for (int i = 0; i < roomUids.Count(); i++)
            {
                if (string.IsNullOrWhiteSpace(roomUids[i]) || this.project.RoomContainer.Items.TryItem(ConvertUtilities.ToGuid(roomUids[i])) == null)
                {
                    nullCount++;
                }
            }

            // Also true when roomUids is empty (0 == 0), so no collected IDs stops the import as
            // well.
            if (roomUids.Count() == nullCount)
            {
                OutputMessage = MessageMismatchAllRoomUid;

                return ProcessResultKeys.中止;
            }
            else
            {
                var vErrorList = new List<string>();

                // The list is rebuilt on every call, so IDs from an earlier run do not carry over
                // to RemoveNoRoomUidList.
                noRoomUidList = new List<Guid?>();
                foreach (var item in vData)
                {
                    CheckRoomUidV(item, vErrorList);
                }

                var acErrorList = new List<string>();
                // All AC rows supplied IDs above, but only 室内機 rows are checked one by one.
                var acData =
                    from acLists in acImportList
                    where acLists.Any(item => item.Key == (int)AcRegionKeys.機器区分 && (AcClassificationKeys)item.Value == AcClassificationKeys.室内機)
                    select acLists;

                foreach (var item in acData)
                {
                    CheckRoomUidAc(item, acErrorList);
                }

                // 確認 means at least one ID matched but some rows did not. The message lists V rows
                // first, then AC rows.
                if (vErrorList.Any() || acErrorList.Any())
                {
                    OutputMessage = MessageMismatchRoomUid;

                    if (vErrorList.Any())
                    {
                        OutputMessage += MessageVRoomTitle + GetOutputString(vErrorList);
                    }

                    if (acErrorList.Any())
                    {
                        OutputMessage += MessageAcRoomTitle + GetOutputString(acErrorList);
                    }

                    return ProcessResultKeys.確認;
                }
            }

            return ProcessResultKeys.正常;
        }

        private void CheckRoomUidV(IDictionary<int, object> importData, List<string> errorList)
        {
            var roomUid = ObjectToGuid(importData[(int)VRegionKeys.室ID]);

            // An empty GUID counts as a missing room, the same as an ID absent from the project.
            if (roomUid == Guid.Empty ||
                !project.RoomContainer.Items.Any(item => item.Uid == roomUid))
            {
                SetErrorList(errorList, EqDataConstants.VAcTypes.V, importData);

                // The V and AC checks share this list, so an ID missing on both sides is stored
                // only once.
                if (!noRoomUidList.Contains(roomUid))
                {
                    noRoomUidList.Add(roomUid);
                }
            }
        }

        private void CheckRoomUidAc(IDictionary<int, object> importData, List<string> errorList)
        {
            var roomUid = ObjectToGuid(importData[(int)AcRegionKeys.室ID]);

            if (roomUid == Guid.Empty ||
                !project.RoomContainer.Items.Any(item => item.Uid == roomUid))
            {
                SetErrorList(errorList, EqDataConstants.VAcTypes.AC, importData);

                if (!noRoomUidList.Contains(roomUid))
                {
                    noRoomUidList.Add(roomUid);
                }
            }
        }

        public void RemoveNoRoomUidList()
        {
            for (int j = 0; j < noRoomUidList.Count(); j++)
            {
                // This removes every row with a listed ID, including V and AC rows that were never
                // checked individually.
                vImportList.RemoveAll(list => list.Any(item => item.Key == (int)VRegionKeys.室ID && ObjectToGuid(item.Value) == noRoomUidList[j]));
                acImportList.RemoveAll(list => list.Any(item => item.Key == (int)AcRegionKeys.室ID && ObjectToGuid(item.Value) == noRoomUidList[j]));
            }
        }
    }
}
