/*
 * Resolves the floor or room where a VSystem is installed, and wraps the result in a location
 * object whose display strings are captured once at construction. GetApplianceLocation maps an
 * ApplianceInfo to its VSystem through VContainer.GetVSystem and then hands it to
 * GetVApplianceLocation. That method looks the system's floor or room UID up in the project's
 * containers. Either call returns null when nothing resolves. ToString joins the captured floor
 * name, room number and room name with spaces.
 */
using Belnedex.EqDataModel;
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.Model
{
    public class ApplianceLocation
    {
        /// <summary>
        /// When both are given, the floor takes precedence. The names then come from the floor
        /// alone, and RoomNumber and RoomName are blank even though Room is still stored. When both
        /// are null, FloorName and RoomName are empty but RoomNumber stays null.
        /// </summary>
        public ApplianceLocation(Floor floor, Room room)
        {
            Floor = floor;
            Room = room;

            FloorName = string.Empty;
            RoomName = string.Empty;
            if (Floor != null || Room != null)
            {
                if (Floor != null)
                {
                    FloorName = Floor.Name;
                    RoomNumber = string.Empty;
                    RoomName = string.Empty;
                }
                else
                {
                    // The room may have no floor, so FloorName can be null here.
                    FloorName = Room.Floor?.Name;
                    RoomNumber = Room.Number;
                    RoomName = Room.Name;
                }
            }
        }

        /// <summary>
        /// 設置箇所（階）
        /// </summary>
        public Floor Floor { get; }

        /// <summary>
        /// 設置箇所（室）
        /// </summary>
        public Room Room { get; }

        /// <summary>
        /// 設置箇所（室）かどうか、
        /// </summary>
        public bool IsRoom { get => Room != null; }

        /// <summary>
        /// 階名称
        /// </summary>
        public string FloorName { get; private set; }

        /// <summary>
        /// 室番号
        /// </summary>
        public string RoomNumber { get; private set; }

        /// <summary>
        /// 室名称
        /// </summary>
        public string RoomName { get; private set; }

        /// <summary>
        /// 空調機の設置箇所を取得します。
        /// </summary>
        /// <param name="project">プロジェクト</param>
        /// <param name="vSystem">空調機情報エンティティ</param>
        /// <returns>設置箇所</returns>
        public static ApplianceLocation GetVApplianceLocation(Project project, VSystem vSystem)
        {
            ApplianceLocation result = null;

            if (vSystem != null)
            {
                var installationFloorUid = vSystem.InstallationFloorUid;
                var InstallationRoomUid = vSystem.InstallationRoomUid;
                // A floor UID takes precedence over a room UID. If the floor UID is set but its
                // lookup yields null, the result is null and the room UID is never tried.
                if (installationFloorUid != null || InstallationRoomUid != null)
                {
                    // 設置箇所の取得
                    if (installationFloorUid != null)
                    {
                        // 設置箇所：階
                        var floor = project.FloorContainer.Items.TryItem(installationFloorUid.Value);
                        if (floor != null)
                        {
                            result = new ApplianceLocation(floor, null);
                        }
                    }
                    else
                    {
                        // 設置箇所：室   
                        var room = project.RoomContainer.Items.TryItem(InstallationRoomUid.Value);
                        if (room != null)
                        {
                            result = new ApplianceLocation(null, room);
                        }
                    }
                }
            }

            // The result is null when vSystem is null, when neither UID is set, or when the chosen
            // lookup finds nothing.
            return result;
        }

        /// <summary>
        /// 換気機器の設置箇所を、その機器の系統から取得します（系統が無ければ null）。
        /// </summary>
        /// <param name="project">プロジェクト</param>
        /// <param name="applianceInfo">機器情報</param>
        /// <returns>設置箇所</returns>
        public static ApplianceLocation GetApplianceLocation(Project project, ApplianceInfo applianceInfo)
        {
            return GetVApplianceLocation(project, VContainer.GetVSystem(project, applianceInfo));
        }

        /// <summary>
        /// 設置箇所情報の文字列表現を返します。
        /// </summary>
        public override string ToString()
        {
            // string.Join renders null as empty, so a floor-only location named "2F" gives "2F"
            // followed by two spaces.
            return string.Join(" ", FloorName, RoomNumber, RoomName);
        }
    }
}
