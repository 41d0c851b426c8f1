/*
 * A stack record like BoxesStack, but its boxes are BoxLightExt items so each box carries its
 * light settings; StackLightExt extends it.
 */
using System;
using System.Collections.Generic;

namespace IxdaFen.BasicStructure.Entities
{
    public class StackWithBoxesLight
    {
        public Guid Id { get; set; }
        public int Number { get; set; }
        public string Description { get; set; }
        public List<BoxLightExt> Boxes { get; set; }
        public int OrderBy { get; set; }
        public int Type { get; set; }
        public string Options { get; set; }
        public StackWithBoxesLight()
        {
        }
    }
}
