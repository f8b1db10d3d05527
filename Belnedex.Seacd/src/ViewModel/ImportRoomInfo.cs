/*
 * Pairs a room with its floor's name for an import list; the name is null when the room has no
 * floor.
 */
using Belnedex.Seacd.Model;

namespace Belnedex.Seacd.ViewModel
{
    public class ImportRoomInfo
    {
        public ImportRoomInfo() { }

        public ImportRoomInfo(Room room)
        {
            FloorName = room.Floor?.Name;
            Room = room;
        }

        public string FloorName { get; set; }

        public Room Room { get; set; }
    }
}
