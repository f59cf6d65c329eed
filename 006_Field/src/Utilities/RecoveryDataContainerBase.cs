/*
 * Keeps the element, room and grid-cell names of a BIM location alongside a recovery container,
 * and lays them back over a location rebuilt from a post location.
 */
using Field.Models;
using Field.Service;

namespace Field.Utilities
{
    public abstract class RecoveryDataContainerBase
    {
        public string ElementName { get; set; }
        public string RoomName { get; set; }
        public string GridLineCellName { get; set; }
        public bool LocationChanged { get; set; }

        protected RecoveryDataContainerBase()
        {
        }

        /// <summary>
        /// A null location, or one without a Room, leaves the matching names null.
        /// </summary>
        protected RecoveryDataContainerBase(BimSelection location)
        {
            ElementName = location?.ElementName;
            RoomName = location?.Room?.Name;
            GridLineCellName = location?.GridLineCellName;
        }

        /// <summary>
        /// Returns null when BimSelection.From does, and then the saved names go unused.
        /// </summary>
        protected BimSelection RecoverLocation(APP_PostLocation postLocation)
        {
            var location = BimSelection.From(postLocation);
            if (location != null)
            {
                location.ElementName = ElementName;
                location.Room.Name = RoomName;
                location.GridLineCellName = GridLineCellName;
            }
            return location;
        }

        public abstract BimSelection GetLocation();
    }
}
