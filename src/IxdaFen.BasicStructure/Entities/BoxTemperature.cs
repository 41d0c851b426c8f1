/*
 * A single temperature reading tied to a box and its stack, stored as a non-nullable float.
 */
using System;

namespace IxdaFen.BasicStructure.Entities
{
    public class BoxTemperature
    {
        public BoxTemperature()
        {
        }

        public Guid BoxId { get; set; }
        public Guid StackId { get; set; }
        public float Temperature { get; set; }
    }
}
