/*
 * A titled reason with an id and a ReasonType category; data only.
 */
using System;
using IxdaFen.BasicStructure.Enums;

namespace IxdaFen.BasicStructure.Entities
{
    public class Reason
    {
        public Guid Id { get; set; }

        public string Title { get; set; }

        public ReasonType Type { get; set; }
    }
}
