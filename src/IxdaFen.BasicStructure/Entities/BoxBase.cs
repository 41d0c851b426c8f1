/*
 * Plain data holder for a box's identity, its place in a stack, its type, size, order, flags and
 * status. Box and BoxBaseExt extend it.
 */
using System;
using IxdaFen.BasicStructure.Enums;

namespace IxdaFen.BasicStructure.Entities
{
    public class BoxBase
    {
        public Guid Id { get; set; }
        public int Number { get; set; }
        public Guid StackId { get; set; }
        public BoxType Type { get; set; }
        public int Size { get; set; }
        public int Width { get; set; }
        public int OrderBy { get; set; }
        public bool Disable { get; set; }
        public bool IsMaster { get; set; }
        public BoxStatus Status { get; set; }
        /// <summary>
        /// The four nullable values stay null unless set; the parameterless constructor leaves them
        /// null, the ids as Guid.Empty and the numbers at zero.
        /// </summary>
        public float? Temperature { get; set; }
        public float? DesireTemperature { get; set; }
        public float? Deviation { get; set; }
        public int? OpenTime { get; set; }

        public BoxBase()
        {
        }
    }
}
