/*
 * The rules the download rests on: the checksum of the block and the decoding of a record.
 */
using System;
using System.Text;
using BrilaTro.LSDataLink.Data;
using BrilaTro.Tools;
using Xunit;

namespace BrilaTro.Tests
{
    public class RuleTests
    {
        [Fact]
        public void Crc16_GivesTheCheckValueOfItsPolynomial_OverTheGivenLengthOnly()
        {
            // Only the first nine bytes, the digits 1 to 9, are hashed here; the trailing "xyz"
            // shows that the length argument limits the sum.
            byte[] bytes = Encoding.ASCII.GetBytes("123456789xyz");
            Assert.Equal(0xBB3D, new Crc16().ComputeChecksum(bytes, 9));
            // Without a length all twelve bytes are hashed, so the result must differ from the
            // check value.
            Assert.NotEqual(0xBB3D, new Crc16().ComputeChecksum(bytes));
        }

        [Fact]
        public void LSData_DecodesFlagsTenthsAndPackedTime_AndKnowsAnUnusedRecord()
        {
            LSData data = new LSData();
            // The first byte gives the id 37, and the last six bytes, read as written in
            // hexadecimal digits, give seconds, minutes, hour, day, month and year of the century.
            data.BinData = new byte[] { 0x25, 0x00, 0x03, 0x00, 0xD2, 0x7B, 0x00, 0x16, 0x59, 0x08, 0x17, 0x31, 0x12, 0x26 };
            Assert.Equal(37, data.Id);
            Assert.Equal((LSMeasurementState)2, data.MeasurementState);
            Assert.Equal((LSMeasurementType)1, data.MeasurementType);
            Assert.True(data.StartFlag && data.EndFlag);
            Assert.Equal(12.3, data.LactateValue);
            Assert.Equal(22, data.Temperature);
            Assert.Equal(new DateTime(2026, 12, 31, 17, 8, 59), data.TimeDate);
            Assert.False(data.IsEmpty);

            // A record made only of 0xFF bytes counts as unused.
            data.BinData = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF };
            Assert.True(data.IsEmpty);
        }
    }
}
