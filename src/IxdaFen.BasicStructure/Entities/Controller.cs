/*
 * Data for one hardware controller: slave id, serial port name and rate, version numbers, serial
 * number, protocol and a working flag. LockExt links a lock to one of these.
 */
using System;

namespace IxdaFen.BasicStructure.Entities
{
    public class Controller
    {
        public Guid Id { get; set; }
        public int SlaveId { get; set; }
        public string PortName { get; set; }
        public int BoundRate { get; set; }
        public int FirmwareVersion { get; set; }
        public int HardwareVersion { get; set; }
        public ulong SerialNumber { get; set; }
        public int SoftwareVersion { get; set; }
        public bool IsWorking { get; set; }
        public int CommunicationProtocol { get; set; }

        public Controller()
        {
        }
    }
}
