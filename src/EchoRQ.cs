using System.Threading.Tasks;
using Dicom;
using Dicom.Network;

namespace DicomEcho
{
    public static class EchoRQ
    {
        /// <summary>
        /// True only when a C-ECHO response with status Success came back. A rejected association gives false;
        /// any other fault (unknown host, refused connection, abort) goes on to the caller.
        /// </summary>
        public static async Task<bool> EchoRSPAsync(string localAet, string remoteAet, string hostName, int port)
        {
            var success = false;
            var request = new DicomCEchoRequest();
            request.OnResponseReceived = (req, response) => success = response.Status == DicomStatus.Success;
            var client = new DicomClient();
            client.AddRequest(request);
            try
            {
                await client.SendAsync(hostName, port, false, localAet, remoteAet);
            }
            catch (DicomAssociationRejectedException)
            {
                return false;
            }
            return success;
        }
    }
}
