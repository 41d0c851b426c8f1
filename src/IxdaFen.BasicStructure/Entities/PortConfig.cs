/*
 * Serial port name and baud rate pair, data only.
 */
namespace IxdaFen.BasicStructure.Entities
{
    public class PortConfig
    {
        public string PortName { get; set; }
        
        public int BaudRate { get; set; }
    }
}
