/*
 * Data record of one action on a box by a user, tagged with the page, a description, optional
 * parcel references, an IsSync flag, an IsOnline flag and a timestamp.
 */
using System;
using IxdaFen.BasicStructure.Enums;

namespace IxdaFen.BasicStructure.Entities
{
    public class BoxInfoDetails
    {
        public Guid Id { get; set; }
        public Guid BoxId { get; set; }
        public Guid UserId { get; set; }
        public BoxInfoActions Action { get; set; }
        public VisitPageEnum Page { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// ParcelId, ParcelItemId and ParcelItemStatus are nullable, so entries not tied to a
        /// parcel can leave them null.
        /// </summary>
        public Guid? ParcelId { get; set; }
        public Guid? ParcelItemId { get; set; }
        public string ParcelItemNumber { get; set; }
        public int? ParcelItemStatus { get; set; }
        public bool IsSync { get; set; }
        public DateTime DateTime { get; set; }
        public bool IsOnline { get; set; }
        public BoxInfoDetails()
        {
        }
    }
}
