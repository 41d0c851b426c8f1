/*
 * Light settings for a stack: controller slave id, LED range and enabled flag.
 */
using System;

namespace IxdaFen.BasicStructure.Entities
{
    public class StackLightModel
    {
        public StackLightModel()
        {
        }

        /// <summary>
        /// Builds a model for the given stack with a new random Id and Enabled true. The zero
        /// assignments match the int defaults, so the slave id and both range ends start at 0.
        /// </summary>
        public StackLightModel(Guid stackId)
        {
            Id = Guid.NewGuid();
            StackId = stackId;
            ControllerSlaveId = 0;
            StartRange = 0;
            EndRange = 0;
            Enabled = true;
        }

        public Guid Id { get; set; }
        public Guid StackId { get; set; }
        public int ControllerSlaveId { get; set; }
        public int StartRange { get; set; }
        public int EndRange { get; set; }
        public bool Enabled { get; set; }
    }
}
