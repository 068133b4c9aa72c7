// Replaces the Communication.ReaderCheck.Parameters.ResultInfo class of the microsensys.DevTools library, which can't be had:
// what a reader answered to the reader check.
namespace microsensys.DevTools.Communication.ReaderCheck.Parameters
{
    /// <summary>
    /// The result of a reader check that a reader answered.
    /// </summary>
    public class ResultInfo
    {
        /// <summary>
        /// The first four bytes of the reader-ID answer, high byte first.
        /// </summary>
        public uint ReaderID;
        /// <summary>
        /// The protocol code that was answered.
        /// </summary>
        public short Protocol;
        /// <summary>
        /// The frequency code that was asked for.
        /// </summary>
        public short Frequency;
        /// <summary>
        /// The serial port's baudrate, 0 on UDP and TCP.
        /// </summary>
        public uint Baudrate;
        /// <summary>
        /// Serial 0, Bluetooth 2, USB, UDP and TCP 4, I2C 16.
        /// </summary>
        public short PortType;
        public byte[] ReaderIdAnswerBytes;
        /// <summary>
        /// Null when the HW-info request got no answer.
        /// </summary>
        public byte[] GetHWInfoAnswerBytes;
    }
}
