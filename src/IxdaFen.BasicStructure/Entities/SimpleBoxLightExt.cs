/*
 * A reduced box view with identity, order, size, flags and light settings only; it does not
 * inherit from Box or BoxLightExt.
 */
using System;

namespace IxdaFen.BasicStructure.Entities
{
    public class SimpleBoxLightExt
    {
        public Guid Id { get; set; }
        public int Number { get; set; }
        public bool IsMaster { get; set; }
        public bool Disable { get; set; }
        public int OrderBy { get; set; }
        public BoxLightModel BoxLight { get; set; }
        public int Size { get; set; }
        public int Width { get; set; }
    }
}
