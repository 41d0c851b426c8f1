/*
 * Adds a usage count and a busy flag to the box base record, with no logic of its own.
 */
namespace IxdaFen.BasicStructure.Entities
{
    public class BoxBaseExt : BoxBase
    {
        public int QuantityOfUse { get; set; }
        public bool IsBoxBusy { get; set; }
    }
}
