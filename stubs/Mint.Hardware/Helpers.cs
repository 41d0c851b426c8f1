// Stand-in for the Mint.Hardware device library (the maker's, not to be had): device search and info on a port,
// answered by the simulated devices (see SimulatedDevices.cs); a device answers only at its own baud rate.
using Mint.Hardware.Devices.Entities;
using Mint.Hardware.Locks.Enums;
using Mint.Hardware.Modbus;

namespace Mint.Hardware.Locks.Helpers
{
    public static class DeviceTypeHelper
    {
        public static bool IsFreshBox(InfoModel model) => model.Type == DeviceType.FreshBoxController;
    }

    public static class DeviceHelper
    {
        public static IEnumerable<string> GetAllPorts() => SimulatedDevices.All().Select(d => d.Port).Distinct().ToList();

        public static InfoModel? GetDeviceInfo(string port, int baudRate, byte slaveId, CommunicationTypeEnum communicationType) =>
            ModbusDeviceHelper.GetDeviceInfo(port, baudRate, slaveId);

        public static IEnumerable<InfoModel> SearchDevices(string port, int baudRate, int maxSlaveId, CommunicationTypeEnum communicationType,
            int readTimeOutMilliseconds, int writeTimeOutMilliseconds) =>
            ModbusDeviceHelper.SearchDevices(port, baudRate, maxSlaveId, readTimeOutMilliseconds, writeTimeOutMilliseconds);
    }
}

namespace Mint.Hardware.Modbus
{
    public static class ModbusDeviceHelper
    {
        public static InfoModel? GetDeviceInfo(string port, int baudRate, byte slaveId) =>
            SimulatedDevices.Answering(port, slaveId, baudRate)?.ToInfoModel();

        public static InfoModel? SearchDeviceBySlaveId(string port, int baudRate, int slaveId) =>
            SimulatedDevices.Answering(port, slaveId, baudRate)?.ToInfoModel();

        /// <returns>the devices that answer at slave ids 1..maxSlaveId, by slave id; empty when none answers</returns>
        public static IEnumerable<InfoModel> SearchDevices(string port, int baudRate, int maxSlaveId, int readTimeOutMilliseconds, int writeTimeOutMilliseconds) =>
            SimulatedDevices.All()
                .Where(d => d.Port == port && d.BaudRate == baudRate && d.SlaveId >= 1 && d.SlaveId <= maxSlaveId)
                .OrderBy(d => d.SlaveId)
                .Select(d => d.ToInfoModel())
                .ToList();
    }
}
