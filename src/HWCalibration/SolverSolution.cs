/*
 * Holds one fitted a and sigma pair with its SSE, and orders solutions by SSE alone, so the
 * lower-error result compares as smaller.
 */
using Functions;

namespace HWCalibration
{
    class SolverSolution
    {
        double a, sigma, sse;

        public SolverSolution(double a, double sigma, double sse)
        {
            this.a = a;
            this.sigma = sigma;
            this.sse = sse;
        }

        public double Sigma
        {
            get { return sigma; }
            set { sigma = value; }
        }

        public double SSE
        {
            get { return sse; }
            set { sse = value; }
        }

        public double A
        {
            get { return a; }
            set { a = value; }
        }

        /// <summary>
        /// Both operators read SSE from both arguments, so a null operand throws
        /// NullReferenceException, and equal SSE values make both return false.
        /// </summary>
        public static bool operator >(SolverSolution a, SolverSolution b)
        {
            return a.SSE > b.SSE;
        }

        public static bool operator <(SolverSolution a, SolverSolution b)
        {
            return a.SSE < b.SSE;
        }

    }

    
    
   
}
