/*
 * Pairs a Box with its light settings. The copying constructor lifts each base field and the lock
 * list from an existing Box.
 */
namespace IxdaFen.BasicStructure.Entities
{
    public class BoxLightExt : Box
    {
        public BoxLightExt()
        {
        }

        public BoxLightExt(Box box)
        {
            Id = box.Id;
            IsMaster = box.IsMaster;
            Disable = box.Disable;
            Number = box.Number;
            OrderBy = box.OrderBy;
            Size = box.Size;
            Width = box.Width;
            StackId = box.StackId;
            Status = box.Status;
            Type = box.Type;
            Temperature = box.Temperature;
            DesireTemperature = box.DesireTemperature;
            Deviation = box.Deviation;
            OpenTime = box.OpenTime;
            // The list reference is shared, not cloned, so edits to the lock list show in both
            // objects; ProximitySensor and BoxLight are not copied and stay null.
            Locks = box.Locks;
        }

        public BoxLightModel BoxLight { get; set; }
    }
}
