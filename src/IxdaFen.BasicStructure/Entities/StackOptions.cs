/*
 * Pairs an id with an options string; data only.
 */
using System;

namespace IxdaFen.BasicStructure.Entities
{
    public class StackOptions
    {
        public Guid Id { get; set; }
        public string Options { get; set; }
    }
}
