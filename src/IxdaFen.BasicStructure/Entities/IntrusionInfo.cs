/*
 * Record of one intrusion event on a box lock, with event, creation and update times, a status,
 * the checking user's id and an IsSync flag.
 */
using System;
using IxdaFen.BasicStructure.Enums;

namespace IxdaFen.BasicStructure.Entities
{
    public class IntrusionInfo
    {
        public IntrusionInfo()
        {
        }
        public Guid Id { get; set; }
        public Guid BoxId { get; set; }

        public Guid LockId { get; set; }

        public DateTime DateTime { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime UpdatedAt { get; set; }
        public IntrusionStatus Status { get; set; }
        /// <summary>
        /// CheckedByUser is a non-nullable Guid, so an entry nobody has checked can only hold
        /// Guid.Empty here.
        /// </summary>
        public Guid CheckedByUser { get; set; }
        public bool IsSync { get; set; }
    }
}
