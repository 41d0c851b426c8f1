/*
 * Kinds of box events that can be recorded; the values are explicit, so stored numbers stay
 * stable.
 */
namespace IxdaFen.BasicStructure.Enums
{
    public enum BoxInfoActions
    {
        Unknown = 0,
        Open = 1,
        OpenFail = 2,
        MarkAsBroken = 3,
        StoreLuggage = 4,
        Cleaning = 5,
        Received = 6,
        MarkAsWorking = 7,
        Intrusion = 8
    }
}
