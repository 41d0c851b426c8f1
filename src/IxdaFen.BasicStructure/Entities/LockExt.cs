/*
 * Extends Lock with runtime state: a temperature reading, its controller object, the open state
 * and an authorized-opening flag.
 */
namespace IxdaFen.BasicStructure.Entities
{
    public class LockExt : Lock
    {
        public LockExt()
        {
        }

        /// <summary>
        /// Copies only the five Lock fields, so Temperature, Controller, IsLockOpen and
        /// AuthorizedOpening start as null or false.
        /// </summary>
        public LockExt(Lock lockItem)
        {
            Id = lockItem.Id;
            ControllerId = lockItem.ControllerId;
            BoxId = lockItem.BoxId;
            HardwareId = lockItem.HardwareId;
            Disable = lockItem.Disable;
        }

        public float? Temperature { get; set; }
        public Controller Controller { get; set; }
        public bool IsLockOpen { get; set; }
        public bool AuthorizedOpening { get; set; }
    }
}
