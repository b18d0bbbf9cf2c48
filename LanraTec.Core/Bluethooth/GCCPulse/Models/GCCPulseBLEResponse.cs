using System;

namespace LanraTec.Core.Bluethooth.GCCPulse.Models
{
    /// <summary>
    /// Base of every reply model. Each derived type needs a (string, Exception) constructor and a
    /// byte[] constructor, because both are called through Activator.
    /// </summary>
    public class GCCPulseBLEResponse
    {
        /// <summary>
        /// get method return sucess
        /// </summary>
        public bool Sucess = false;
        /// <summary>
        /// Message for some callback erros
        /// </summary>
        public string Message;
        /// <summary>
        /// Exception for some callback erros
        /// </summary>
        public Exception Exception = null;
        /// <summary>
        /// Current Comand Response flag
        /// </summary>
        public GCCPulseDataReceiver.GCCPulseDataFlag CommandResponse;

        protected long castByteArrayToLong(byte[] array)
        {
            int i = 0;
            long identifier = 0L;
            foreach (byte val in array)
            {
                identifier += val * (i == 0 ? 1 : i * 256);
                i++;
            }
            return identifier;
        }
        /// <summary>
        /// Error result, not parsed from a reply; CommandResponse stays at its default,
        /// UnexpectedResult.
        /// </summary>
        public GCCPulseBLEResponse(string ErrorMessage, Exception Exception = null)
        {
            Sucess = false;
            this.Exception = Exception;
            this.Message = ErrorMessage;
        }

        /// <summary>
        /// Help Only
        /// </summary>
        protected GCCPulseBLEResponse() { }

        /// <summary>
        /// Parse DataReceived agaisnt flags abnd for basic errors
        /// </summary>
        /// <param name="dataToParse"></param>
        public GCCPulseBLEResponse(byte[] dataToParse)
        {

            // An empty reply fails with no code read, leaving CommandResponse at UnexpectedResult.
            if (dataToParse.Length == 0)
            {
                Sucess = false;
                return;
            }

            GCCPulseDataReceiver.GCCPulseDataFlag ResponseCode = GCCPulseDataReceiver.GetResponsecode(dataToParse[0]);
            if (ResponseCode == GCCPulseDataReceiver.GCCPulseDataFlag.PulseRequestError)
            { //ERROR RESPONSE - NAK

                Sucess = false;
                CommandResponse = GCCPulseDataReceiver.GCCPulseDataFlag.PulseRequestError;
                return;
            }
            // Any other code passes here; derived constructors then check their own code and
            // length.
            Sucess = true;
        }
    }
}
