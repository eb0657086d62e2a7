/*
 * One stored reading of a meter, decoded from its 14-byte record: Id (bytes 0-1), StepLength
 * (2-3), the flag byte with state, type, start and end flag (4), the lactate value in tenths
 * (5-6), the temperature (7) and the time as packed decimal seconds, minutes, hour, day, month
 * and year after 2000 (8-13). Numbers are little-endian.
 */
using System;

namespace BrilaTro.LSDataLink.Data
{
    public class LSData
    {
        public const int BinLength = 14;

        private byte[] binData;

        public int Id { get; set; }
        public int StepLength { get; set; }
        public LSMeasurementState MeasurementState { get; set; }
        public LSMeasurementType MeasurementType { get; set; }
        public bool StartFlag { get; set; }
        public bool EndFlag { get; set; }
        public double LactateValue { get; set; }
        public int Temperature { get; set; }
        public DateTime TimeDate { get; set; }

        /// <summary>
        /// An unused memory slot holds 0xFFFF (erased) or 0 as its Id.
        /// </summary>
        public bool IsEmpty
        {
            get { return Id == 0xFFFF || Id == 0; }
        }

        /// <summary>
        /// Setting a record decodes it; an empty record sets only Id.
        /// </summary>
        public byte[] BinData
        {
            get { return binData; }
            set
            {
                binData = value;
                Id = BitConverter.ToUInt16(value, 0);
                if (IsEmpty)
                    return;
                StepLength = BitConverter.ToUInt16(value, 2);
                MeasurementState = (LSMeasurementState)(value[4] & 0x0f);
                MeasurementType = (LSMeasurementType)((value[4] >> 4) & 0x03);
                StartFlag = (value[4] & 0x40) != 0;
                EndFlag = (value[4] & 0x80) != 0;
                LactateValue = BitConverter.ToUInt16(value, 5) / 10.0;
                Temperature = value[7];
                TimeDate = new DateTime(2000 + Bcd(value[13]), Bcd(value[12]), Bcd(value[11]),
                                        Bcd(value[10]), Bcd(value[9]), Bcd(value[8]));
            }
        }

        private static int Bcd(byte b)
        {
            return (b >> 4) * 10 + (b & 0x0f);
        }
    }
}
