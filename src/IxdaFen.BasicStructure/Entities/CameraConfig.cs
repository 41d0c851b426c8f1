/*
 * Connection settings for a camera device (address, port, credentials and device name), held as
 * plain properties.
 */
namespace IxdaFen.BasicStructure.Entities
{
    public class CameraConfig
    {
        public string IpAddress { get; set; }
        public int Port { get; set; }
        public string User { get; set; }
        public string Password { get; set; }
        public string DeviceName { get; set; }
    }
}
