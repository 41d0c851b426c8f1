/*
 * Per-box usage record keyed by box number, stack number and date, with a use count and a total
 * time held as integers; it holds data only.
 */
using System;

namespace IxdaFen.BasicStructure.Entities
{
    public class BoxClientStatistic
    {
        public BoxClientStatistic()
        {
        }

        public Guid Id { get; set; }

        public Guid BoxId { get; set; }
        public int BoxNumber { get; set; }
        public int StackNumber { get; set; }
        
        public DateTime Date { get; set; }
        public int QuantityOfUse { get; set; }
        public int TotalTime { get; set; }
    }
}
