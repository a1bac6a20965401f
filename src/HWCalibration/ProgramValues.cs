/*
 * Fixed program constants: the name that keys activation codes and key storage, a web address, and
 * the highest major version activation accepts.
 */
namespace HWCalibration
{
    class ProgramValues
    {
        public static string ProgramName
        {
            get { return "ESG – Yield Curve Calibration"; }
        }
        
        public static string WebURL
        {
            get { return "http://www.brarifen.example"; }
        }

        public static int MajorVersion
        {
            get { return 1; }
        }
    }
}
