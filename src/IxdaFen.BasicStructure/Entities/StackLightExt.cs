/*
 * Adds stack light settings to a StackWithBoxesLight, copying its seven properties in the second
 * constructor.
 */
namespace IxdaFen.BasicStructure.Entities
{
    public class StackLightExt : StackWithBoxesLight
    {
        public StackLightExt()
        {
        }

        public StackLightExt(StackWithBoxesLight boxesStack)
        {
            Id = boxesStack.Id;
            Number = boxesStack.Number;
            Options = boxesStack.Options;
            OrderBy = boxesStack.OrderBy;
            Type = boxesStack.Type;
            Description = boxesStack.Description;
            // The box list is shared by reference, not cloned, and StackLight stays null.
            Boxes = boxesStack.Boxes;
        }

        public StackLightModel StackLight { get; set; }
    }
}
