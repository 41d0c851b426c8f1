/*
 * Light settings for one box: an LED range, an LED count and an enabled flag.
 */
using System;

namespace IxdaFen.BasicStructure.Entities
{
    public class BoxLightModel
    {
        public BoxLightModel()
        {
        }

        /// <summary>
        /// Creates a fresh model for the given box with a new random Id, one LED and Enabled true,
        /// while StartRange and EndRange stay at zero.
        /// </summary>
        public BoxLightModel(Guid boxId)
        {
            Id = Guid.NewGuid();
            BoxId = boxId;
            CountLed = 1;
            Enabled = true;
        }

        public Guid Id { get; set; }
        public Guid BoxId { get; set; }
        public int StartRange { get; set; }
        public int EndRange { get; set; }
        public int CountLed { get; set; }
        public bool Enabled { get; set; }
    }
}
