using System;

namespace BrilaTro.Tools
{
    /// <summary>
    /// Sorts by device type, then year, then batch number, then running number.
    /// </summary>
    public class BrilaTroSerialNumber : IComparable, IComparable<BrilaTroSerialNumber>
    {
        #region Constants
        /// <summary>
        /// minimal value for the running number part of the serial number
        /// </summary>
        public const int RunningNumberMin = 1;
        /// <summary>
        /// maximal value for the running number part of the serial number
        /// </summary>
        public const int RunningNumberMax = 99999;
        /// <summary>
        /// number of characters of the running number part of the serial number
        /// </summary>
        public const int RunningNumberLength = 5;
        /// <summary>
        /// minimal value for the batch number part of the serial number
        /// </summary>
        /// <remarks>
        /// Smaller values are 0 padded to make up the correct length.
        /// </remarks>
        public const int BatchNumberMin = 0;
        /// <summary>
        /// maximal value for the batch number part of the serial number
        /// </summary>
        public const int BatchNumberMax = 99;
        /// <summary>
        /// number of characters of the batch number part of the serial number
        /// </summary>
        public const int BatchNumberLength = 2;
        /// <summary>
        /// minimal value for the year part of the serial number
        /// </summary>
        public const int YearMin = 2000;
        /// <summary>
        /// maximal value for the year part of the serial number
        /// </summary>
        public const int YearMax = 2099;
        /// <summary>
        /// number of characters of the year part of the serial number
        /// </summary>
        public const int YearLength = 2;
        /// <summary>
        /// number of characters of the device type part of the serial number
        /// </summary>
        public const int DeviceTypeLength = 1;
        /// <summary>
        /// total number of character of the serial number
        /// </summary>
        public const int TotalLength = 10;
        #endregion

        #region Constructor
        /// <summary>
        /// Creates a new BrilaTroSerialNumber
        /// </summary>
        /// <param name="deviceType">type of the device as serial number</param>
        /// <param name="year">year (2000-2099) </param>
        /// <param name="batchNumber">batch number to indicate batch production (political reasons)</param>
        /// <param name="runningNumber">running number per device per year</param>
        public BrilaTroSerialNumber(BrilaTroDeviceType deviceType, int year, int batchNumber, int runningNumber)
        {
            if (year < YearMin || year > YearMax)
            {
                throw new ArgumentException("Invalid year given");
            }
            if (batchNumber < BatchNumberMin || batchNumber > BatchNumberMax)
            {
                throw new ArgumentException("Invalid batch number given");
            }
            if (runningNumber < RunningNumberMin || runningNumber > RunningNumberMax)
            {
                throw new ArgumentException("Invalid running number given");
            }
            
            this.DeviceType = deviceType;
            this.Year = year;
            this.BatchNumber = batchNumber;
            this.RunningNumber = runningNumber;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets the batch number
        /// </summary>
        public int BatchNumber { get; protected set; }

        /// <summary>
        /// Gets the device type
        /// </summary>
        public BrilaTroDeviceType DeviceType { get; protected set; }

        /// <summary>
        /// Gets the running number
        /// </summary>
        public int RunningNumber { get; protected set; }

        /// <summary>
        /// Gets the year
        /// </summary>
        public int Year { get; protected set; }
        #endregion

        #region Static Factory
        /// <summary>
        /// Parses the given string to create a new BrilaTroSerialNumber
        /// </summary>
        /// <param name="s">string to parse</param>
        /// <returns>parsed BrilaTroSerialNumber or <value>null</value> if string could not be parsed</returns>
        public static BrilaTroSerialNumber FromString(string s)
        {
            // Null, empty or any length other than ten gives null, not an exception.
            if (string.IsNullOrEmpty(s) || s.Length != BrilaTroSerialNumber.TotalLength)
            {
                return null;
            }

            // RRRRRBBYYD
            // RRRRR - Serial index running number
            // BB - Batch number
            // YY - Year minus 2000
            // D - Device type

            try
            {
                // Example: "0012303051" gives running number 123, batch 3, year 2005 and device
                // type 1.
                int runningNumber = int.Parse(s.Substring(0, RunningNumberLength));
                int batchNumber = int.Parse(s.Substring(5, BatchNumberLength));
                int year = int.Parse(s.Substring(7, YearLength)) + BrilaTroSerialNumber.YearMin;
                string devTypeString = s.Substring(9, DeviceTypeLength);
                // A digit parses to that numeric value even when no enum member has it. A member
                // name of one letter also parses.
                BrilaTroDeviceType devType = (BrilaTroDeviceType)Enum.Parse(typeof(BrilaTroDeviceType), devTypeString);

                BrilaTroSerialNumber serialNumber = new BrilaTroSerialNumber(devType, year, batchNumber, runningNumber);
                return serialNumber;
            }
            catch (Exception) 
            {
                // Any parse or range failure becomes null.
                return null;
            }

        }
        #endregion
        
        #region object overrides
        /// <summary>
        /// <see cref="System.Object.ToString"/>
        /// </summary>
        public override string ToString()
        {
            // Reverses FromString: device type 1, year 2005, batch 3, running number 123 gives
            // "0012303051". The result is ten characters only when the device type value is a
            // single digit.
            return     this.RunningNumber.ToString().PadLeft(RunningNumberLength, '0')
                      + this.BatchNumber.ToString().PadLeft(BatchNumberLength, '0')
                      + (this.Year - BrilaTroSerialNumber.YearMin).ToString().PadLeft(YearLength, '0')
                      + ((int)this.DeviceType);
        }
        #endregion

        #region IComparable implementation
        /// <summary>
        /// Returns 0 if the serial number are equal in their
        /// DeviceType, Year, BatchNumber, and Running number.
        /// Fails with an exception if the given object is not a BrilaTroSerialNumber.
        /// </summary>
        /// <param name="obj"></param>
        /// <returns></returns>
        public int CompareTo(object obj)
        {
            int result;
            var other = obj as BrilaTroSerialNumber;
            if (other == null)
            {
                // Null and other types both throw ArgumentException.
                throw new ArgumentException("Object obj is not a BrilaTroSerialNumber.");
            }
            result = this.CompareTo(other);
            return result;
        }
        #endregion

        #region IComparable<BrilaTroSerialNumber> implementation
        /// <summary>
        /// Returns 0 if the serial number are equal in their
        /// DeviceType, Year, BatchNumber, and Running number.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public int CompareTo(BrilaTroSerialNumber other)
        {
            int result;
            
            // other must not be null. Device type is the most significant key, so all serials of
            // one type sort together.
            result = this.DeviceType.CompareTo(other.DeviceType);
            if (result != 0)
            {
                return result;
            }

            result = this.Year.CompareTo(other.Year);
            if (result != 0)
            {
                return result;
            }

            result = this.BatchNumber.CompareTo(other.BatchNumber);
            if (result != 0)
            {
                return result;
            }

            result = this.RunningNumber.CompareTo(other.RunningNumber);
            return result;
        }
        #endregion
    }
}
