/*
 * A reduced stack view holding its simple boxes and the stack's light settings.
 */
using System;
using System.Collections.Generic;

namespace IxdaFen.BasicStructure.Entities
{
    public class SimpleStackLight
    {
        public Guid Id { get; set; }
        public int Number { get; set; }
        public int OrderBy { get; set; }
        public List<SimpleBoxLightExt> Boxes { get; set; }
        public StackLightModel StackLight { get; set; }
    }
}
