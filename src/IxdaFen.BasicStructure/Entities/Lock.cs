/*
 * Data for one lock: the box it belongs to, the controller it is wired to, its hardware id and a
 * disable flag.
 */
using System;

namespace IxdaFen.BasicStructure.Entities
{
    public class Lock
    {
        public Lock()
        {
        }

        public Guid Id { get; set; }
        public Guid ControllerId { get; set; }
        public Guid BoxId { get; set; }
        public int HardwareId { get; set; }
        public bool Disable { get; set; }
    }
}
