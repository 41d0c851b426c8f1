/*
 * Box light settings with a controller slave id added; it holds data only.
 */
namespace IxdaFen.BasicStructure.Entities
{
    public class BoxLightModelWithControllerSlaveId : BoxLightModel
    {
        public int ControllerSlaveId { get; set; }
    }
}
