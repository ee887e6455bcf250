// Stand-in for fo-dicom's C-ECHO request and response and its association rejection.
using System;

namespace Dicom.Network
{
    public class DicomCEchoRequest
    {
        public Action<DicomCEchoRequest, DicomCEchoResponse> OnResponseReceived { get; set; }
    }

    public class DicomCEchoResponse
    {
        /// <summary>
        /// Takes only a status; fo-dicom's constructor also takes the request.
        /// </summary>
        public DicomCEchoResponse(DicomStatus status)
        {
            this.Status = status;
        }

        public DicomStatus Status { get; }
    }

    public class DicomAssociationRejectedException : Exception
    {
        public DicomAssociationRejectedException(byte result, byte source, byte reason)
            : base($"Association rejected (result {result}, source {source}, reason {reason})")
        {
        }
    }
}
