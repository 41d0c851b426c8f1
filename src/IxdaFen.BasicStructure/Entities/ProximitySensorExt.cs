/*
 * Extends ProximitySensor with its controller object and a barrier detection flag; Box holds one
 * of these.
 */
namespace IxdaFen.BasicStructure.Entities
{
    public class ProximitySensorExt : ProximitySensor
    {
        public ProximitySensorExt()
        {
        }

        /// <summary>
        /// Copies the five base fields only, so Controller stays null and IsDetectedBarrier stays
        /// false until set.
        /// </summary>
        public ProximitySensorExt(ProximitySensor sensor)
        {
            Id = sensor.Id;
            ControllerId = sensor.ControllerId;
            BoxId = sensor.BoxId;
            HardwareId = sensor.HardwareId;
            Disable = sensor.Disable;
        }

        public ProximitySensorController Controller { get; set; }
        public bool IsDetectedBarrier { get; set; }
    }
}
