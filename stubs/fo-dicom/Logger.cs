// Stand-in for fo-dicom's logging: DicomClient writes its association steps to the console through it.
using System;

namespace Dicom.Log
{
    public static class Logger
    {
        public static void Info(string message)
        {
            Console.WriteLine("DICOM: " + message);
        }
    }
}
