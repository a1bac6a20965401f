/*
 * Holds the starting values, bounds and stopping limits for a two-parameter solver (A and Sigma),
 * and saves or restores them as XML. Load reads a whole SolverSettings from the file and copies
 * each property onto the current instance, so existing references to it stay valid.
 */
using System.IO;
using System.Xml.Serialization;

namespace CalibrationCore.Calibration {
    public class SolverSettings {
        #region VARIABLES
        double a;
        double maxA;
        double minA;
        double sigma;
        double maxSigma;
        double minSigma;
        double maxDeflection;
        int maxIter;
        #endregion

        #region PROPERTIES
        public double A { get { return a; } set { a = value; } }
        public double MaxA { get { return maxA; } set { maxA = value; } }
        public double MinA { get { return minA; } set { minA = value; } }
        public double Sigma { get { return sigma; } set { sigma = value; } }
        public double MaxSigma { get { return maxSigma; } set { maxSigma = value; } }
        public double MinSigma { get { return minSigma; } set { minSigma = value; } }
        public int MaxIter { get { return maxIter; } set { maxIter = value; } }
        public double MaxDeflection { get { return maxDeflection; } set { maxDeflection = value; } }
        #endregion

        #region CONSTRUCTORS

        /// <summary>
        /// XmlSerializer creates instances through this parameterless constructor, so values absent
        /// from a loaded file stay at zero.
        /// </summary>
        public SolverSettings() { }

        public SolverSettings(double a, double maxA, double minA, double sigma, double maxSigma, double minSigma, int maxIter, double maxDeflection) {
            this.a = a;
            this.maxA = maxA;
            this.minA = minA;
            this.sigma = sigma;
            this.maxSigma = maxSigma;
            this.minSigma = minSigma;
            this.maxIter = maxIter;
            this.maxDeflection = maxDeflection;
        }

        #endregion

        #region METHODS

        /// <summary>
        /// FileMode.Create overwrites any existing file; any exception, including serializer
        /// errors, is reported only as false.
        /// </summary>
        public bool Save(string path) {
            try {
                using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None)) {
                    XmlSerializer serializer = new XmlSerializer(typeof(SolverSettings));
                    serializer.Serialize(fs, this);
                }
                return true;
            } catch (System.Exception) {
                return false;
            }
        }

        /// <summary>
        /// The file is opened with FileShare.None, so Load returns false while another process
        /// holds the file open. On failure no property of this instance has changed, because
        /// copying starts only after deserializing succeeds.
        /// </summary>
        public bool Load(string path) {
            try {
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None)) {
                    SolverSettings sc;
                    XmlSerializer serializer = new XmlSerializer(typeof(SolverSettings));
                    sc = (SolverSettings)serializer.Deserialize(fs);
                    this.A = sc.A;
                    this.MaxA = sc.MaxA;
                    this.MinA = sc.MinA;
                    this.Sigma = sc.Sigma;
                    this.MaxSigma = sc.MaxSigma;
                    this.MinSigma = sc.MinSigma;
                    this.MaxDeflection = sc.MaxDeflection;
                    this.MaxIter = sc.MaxIter;
                }
                return true;
            } catch (System.Exception) {
                return false;
            }
        }
        #endregion
    }
}
