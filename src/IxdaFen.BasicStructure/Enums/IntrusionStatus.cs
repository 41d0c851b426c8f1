namespace IxdaFen.BasicStructure.Enums
{
    /// <summary>
    /// Members run in checking order: New, InProcessOfChecking, Checked.
    /// </summary>
    public enum IntrusionStatus
    {
        /// <summary>
        ///  Only created, NOT checked
        /// </summary>
        New = 0,

        /// <summary>
        /// WIP, but not should open
        /// </summary>
        InProcessOfChecking = 1,

        /// <summary>
        /// Was checked, but box keep closed
        /// </summary>
        Checked = 2
    }
}
