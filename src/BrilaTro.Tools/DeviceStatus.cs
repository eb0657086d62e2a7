/*
 * Gives each device status a fixed integer, mostly ten apart.
 */
namespace BrilaTro.Tools
{
    public enum DeviceStatus
    {
        /// <summary>
        /// Failed is zero, so an unassigned DeviceStatus field or default value reads as Failed.
        /// </summary>
        Failed = 0,
        Raw = 10,
        ClearanceToProgram = 15,
        SerialNumberSet = 20,
        Checked = 40,
        Sold = 50,
        UnknownLocation = 60,
        Lent = 70,
        Replacement = 80,
        Internal = 90,
        Disposed = 100,
        NotReceivedFromManufacture = 110,

        HadStockReceipt = 200
    }
}
