namespace IxdaFen.BasicStructure.Enums
{
    /// <summary>
    /// Page where user comes from
    /// </summary>
    public enum VisitPageEnum
    {
        /// <summary>
        /// Unknown
        /// </summary>
        Unknown = 0,

        /// <summary>
        /// Manufacturer service
        /// </summary>
        Manufacturer = 1,

        /// <summary>
        /// Admin page
        /// </summary>
        Admin = 2,

        /// <summary>
        /// Courier service
        /// </summary>
        Courier = 3,

        /// <summary>
        /// Client service
        /// </summary>
        Client = 4,

        /// <summary>
        /// Server side
        /// </summary>
        Server = 5,

        /// <summary>
        /// Mobile service
        /// </summary>
        MobileService = 6,

        /// <summary>
        /// Mobile courier
        /// </summary>
        MobileCourier = 7
    }
}
