/*
 * Adapts a TableDataParser built from a file path to IBasicYieldCurve: GetValue forwards to
 * GetNumber, and SetConfiguration ignores its argument.
 */
namespace CalibrationCore
{
    class TableValues : IBasicYieldCurve
    {
        private TableDataParser csvparser;

        public TableValues(string filepath)
        {
            csvparser = new TableDataParser(filepath);
        }

        public void SetConfiguration(IConfiguration config)
        {
            return;
        }

        public double GetValue(double t)
        {
            return csvparser.GetNumber(t);
        }
    }
}
