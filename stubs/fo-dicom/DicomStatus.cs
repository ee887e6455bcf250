// Stand-in for fo-dicom's DicomStatus: the status code of a DIMSE response.
namespace Dicom
{
    public sealed class DicomStatus
    {
        public static readonly DicomStatus Success = new DicomStatus(0x0000);

        public DicomStatus(ushort code)
        {
            this.Code = code;
        }

        public ushort Code { get; }

        public static bool operator ==(DicomStatus a, DicomStatus b) => a?.Code == b?.Code;

        public static bool operator !=(DicomStatus a, DicomStatus b) => !(a == b);

        public override bool Equals(object obj) => obj is DicomStatus other && other.Code == this.Code;

        public override int GetHashCode() => this.Code;

        /// <summary>
        /// Gives four hex digits; fo-dicom prints a description, such as Success.
        /// </summary>
        public override string ToString() => this.Code.ToString("X4");
    }
}
