/*
 * Maps a rotation side to a fixed pair of strings, a side name and a nine-value matrix string,
 * chosen once in the constructor.
 */
using IxdaFen.BasicStructure.Enums;

namespace IxdaFen.BasicStructure.Entities
{
    public class DisplayRotationModel
    {
        /// <summary>
        /// Both fields are readonly, so they can be set only in the constructor and never change
        /// afterwards.
        /// </summary>
        public readonly string SideName;

        public readonly string Matrix;

        public DisplayRotationModel(RotationSideEnum side)
        {
            // The switch has no default branch, so a RotationSideEnum value outside the four cases
            // leaves SideName and Matrix null.
            switch (side)
            {
                case RotationSideEnum.Normal:
                    SideName = "normal";
                    Matrix = "1 0 0 0 1 0 0 0 1";
                    break;
                case RotationSideEnum.Right:
                    SideName = "right";
                    Matrix = "0 1 0 -1 0 1 0 0 1";
                    break;
                case RotationSideEnum.Left:
                    SideName = "left";
                    Matrix = "0 -1 1 1 0 0 0 0 1";
                    break;
                case RotationSideEnum.Inverted:
                    SideName = "inverted";
                    Matrix = "-1 0 1 0 -1 1 0 0 1";
                    break;
            }
        }
    }
}
