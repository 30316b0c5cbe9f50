// A stand-in for the Fusion design program's room handling: creating, opening, editing, closing
// and quitting.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace FusionHost
{
    public partial class HostPPSystem
    {
        public readonly List<HostRoom> OpenRooms = new List<HostRoom>();
        public HostRoom EditedRoom;
        public bool QuitRequested;
        public readonly List<HostVATProfile> VATProfiles = new List<HostVATProfile>();

        /// <summary>The catalogue with a unique id, opened from the program's library.</summary>
        public HostCatalogue OpenLibraryCatalogue(int uniqueId)
        {
            var entry = Program.Library.Find(uniqueId);
            return entry == null ? null : OpenCatalogueFile(entry.FileName);
        }

        public HostCatalogue OpenCatalogueFile(string fileName)
        {
            HostCatalogue catalogue;
            Program.OpenCatalogue(fileName, false, false, out catalogue);
            return catalogue;
        }

        /// <summary>Creates a room using the library's catalogues with these ids, saved to fileName.</summary>
        public HostRoom CreateRoom(string fileName, IEnumerable<int> catalogueIds)
        {
            var room = new HostRoom { System = this, FileName = fileName, Title = Path.GetFileNameWithoutExtension(fileName) };
            foreach (int id in catalogueIds)
            {
                var catalogue = OpenLibraryCatalogue(id);
                if (catalogue != null)
                    room.AddCatalogue(catalogue);
            }
            RoomFile.Write(room);
            room.Saved = true;
            OpenRooms.Add(room);
            return room;
        }

        /// <summary>Opens a room file and makes it the room being edited; null when there is no such file.</summary>
        public HostRoom OpenRoomForEditing(string fileName)
        {
            if (!File.Exists(fileName))
                return null;
            var room = RoomFile.Read(this, fileName);
            OpenRooms.Add(room);
            EditedRoom = room;
            return room;
        }

        public void CloseRoom(HostRoom room)
        {
            OpenRooms.Remove(room);
            if (EditedRoom == room)
                EditedRoom = null;
        }

        public void Quit()
        {
            foreach (var room in OpenRooms.ToList())
                CloseRoom(room);
            QuitRequested = true;
        }
    }
}
