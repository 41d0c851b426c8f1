/*
 * A single key-value setting with a value type name, an enabled flag and an order number; both the
 * value and its type are stored as strings.
 */
namespace IxdaFen.BasicStructure.Entities
{
    public class ParcelLockerSettings
    {
        public ParcelLockerSettings()
        {
        }

        public System.Guid Id { get; set; }
        public string Key { get; set; }
        public string ValueType { get; set; }
        public string Value { get; set; }
        public bool Enabled { get; set; }
        public int Order { get; set; }
    }
}
