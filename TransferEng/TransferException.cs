/*
 * Exception raised by the transfer code, carrying an error code with the message.
 */
using System;

namespace TransferEng
{
    class TransferException : Exception
    {
        public enum enumErrorCodes { None, XMLFileNotSet, XMLFileNotFound,
            FormatTypeAttributeNotFound, TerminateOnError };

        private enumErrorCodes m_ErrorCode;

        public enumErrorCodes ErrorCode
        {
            get { return m_ErrorCode; }
            set { m_ErrorCode = value; }
        }

        public TransferException(enumErrorCodes error, string sMsg)
            : base(sMsg)
        {
            m_ErrorCode = error;
        }

        /// <summary>
        /// Both placeholders print the enum name, giving for example Error:
        /// TerminateOnError-TerminateOnError.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Error: {0}-{1} Messag: {2}", ErrorCode, ErrorCode.ToString(), Message);
        }
    }
}
