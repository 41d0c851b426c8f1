/*
 * Box extends the base box record with its lock list and an optional proximity sensor. Its second
 * constructor builds a Box from a BoxBase plus a lock list by copying every base property one by
 * one.
 */
using System.Collections.Generic;
using IxdaFen.BasicStructure.Enums;

namespace IxdaFen.BasicStructure.Entities
{
    public class Box : BoxBase
    {
        public Box()
        {
        }

        public Box(BoxBase boxBase, List<LockExt> locks)
        {
            Id = boxBase.Id;
            IsMaster = boxBase.IsMaster;
            Disable = boxBase.Disable;
            Number = boxBase.Number;
            OrderBy = boxBase.OrderBy;
            Size = boxBase.Size;
            Width = boxBase.Width;
            StackId = boxBase.StackId;
            Status = boxBase.Status;
            Type = boxBase.Type;
            Temperature = boxBase.Temperature;
            DesireTemperature = boxBase.DesireTemperature;
            Deviation = boxBase.Deviation;
            OpenTime = boxBase.OpenTime;
            // A null list leaves Locks at its default of null, not an empty list, so code reading
            // Locks must handle null.
            if (locks != null) Locks = locks;
        }

        public List<LockExt> Locks { get; set; }
        public ProximitySensorExt ProximitySensor { get; set; }
    }
}
