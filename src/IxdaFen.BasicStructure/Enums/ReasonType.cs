/*
 * Three reason categories, with explicit numbers starting at zero.
 */
namespace IxdaFen.BasicStructure.Enums
{
    public enum ReasonType
    {
        BrokenBox = 0,
        OpenBox = 1,
        Clients = 2
    }
}
