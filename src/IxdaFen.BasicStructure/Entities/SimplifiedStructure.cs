/*
 * Minimal structure listing: SimplifiedStructure holds a list of box id and box number pairs.
 */
using System;
using System.Collections.Generic;

namespace IxdaFen.BasicStructure.Entities
{
    public class SimplifiedBox
    {
        public Guid BoxId  { get; set; }
        public int BoxNumber { get; set; }
    }
    public class SimplifiedStructure
    {
        public List<SimplifiedBox> ListBoxes { get; set; }
    }
}
