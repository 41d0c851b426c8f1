/*
 * Adds stack light settings to a BoxesStack, with a constructor that copies all seven stack
 * properties.
 */
namespace IxdaFen.BasicStructure.Entities
{
    public class StackStructure : BoxesStack
    {
        public StackStructure()
        {
        }

        public StackStructure(BoxesStack boxesStack)
        {
            Id = boxesStack.Id;
            Number = boxesStack.Number;
            Options = boxesStack.Options;
            OrderBy = boxesStack.OrderBy;
            Description = boxesStack.Description;
            // Boxes is the same list instance as the source's, so edits through either object are
            // shared.
            Boxes = boxesStack.Boxes;
            Type = boxesStack.Type;
        }

        public StackLightModel StackLight { get; set; }
    }
}
