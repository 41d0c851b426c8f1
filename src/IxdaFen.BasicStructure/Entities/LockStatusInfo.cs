/*
 * Reports whether one lock of one box is open, as box id, lock id and a flag.
 */
using System;

namespace IxdaFen.BasicStructure.Entities
{
    public class LockStatusInfo
    {
        public LockStatusInfo()
        {
        }
        public Guid BoxId { get; set; }
        public Guid LockId { get; set; }

        public bool IsLockOpen { get; set; }
    }
}
