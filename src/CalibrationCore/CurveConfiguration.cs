/*
 * Stores the parameters of Nelson-Siegel and Svensson yield curve shapes and saves or loads them
 * as XML. SvenssonConfiguration adds Beta3 and Gamma2 to the four inherited values and overrides
 * both file methods, so a virtual call through a base reference reads or writes the type that was
 * actually created. Load in either class deserializes a new object and copies its values onto the
 * current one.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace CalibrationCore {
    public class NelsonSiegelConfiguration : IConfiguration {
        double beta0, beta1, beta2, gamma;

        #region PROPERTIES
        public double Beta0 { get { return beta0; } set { beta0 = value; } }

        public double Beta1 { get { return beta1; } set { beta1 = value; } }

        public double Beta2 { get { return beta2; } set { beta2 = value; } }

        public double Gamma { get { return gamma; } set { gamma = value; } }

        #endregion

        #region CONSTRUCTORS
        public NelsonSiegelConfiguration(double beta0, double beta1, double beta2, double gamma) {
            this.Beta0 = beta0;
            this.Beta1 = beta1;
            this.Beta2 = beta2;
            this.Gamma = gamma;
        }

        /// <summary>
        /// Default curve values; XmlSerializer also creates objects through this constructor, so
        /// elements missing from a file keep these numbers.
        /// </summary>
        public NelsonSiegelConfiguration() {
            beta0 = 0.041825;
            beta1 = -0.013870;
            beta2 = 0.008893;
            gamma = 3.530323;
        }
        #endregion

        #region METHODS
        /// <summary>
        /// Serializes only this declared type; SvenssonConfiguration overrides it for its own.
        /// </summary>
        public virtual bool Save(string path) {
            try {
                // FileMode.Create truncates an existing file; any exception becomes a false
                // return, so callers learn nothing about the cause.
                using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None)) {
                    XmlSerializer serializer = new XmlSerializer(typeof(NelsonSiegelConfiguration));
                    serializer.Serialize(fs, this);
                }
                return true;
            } catch (System.Exception) { 
                return false;
            }
        }

        /// <summary>
        /// Copies only after deserializing succeeds, so a failed load leaves the current values
        /// untouched; the file must carry the root element written for NelsonSiegelConfiguration.
        /// </summary>
        public virtual bool Load(string path) {
            try {
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None)) {
                    NelsonSiegelConfiguration nsc;
                    XmlSerializer serializer = new XmlSerializer(typeof(NelsonSiegelConfiguration));
                    nsc = (NelsonSiegelConfiguration)serializer.Deserialize(fs);
                    this.Beta0 = nsc.Beta0;
                    this.Beta1 = nsc.Beta1;
                    this.Beta2 = nsc.Beta2;
                    this.Gamma = nsc.Gamma;
                }
                return true;
            } catch (System.Exception) { 
                return false;
            }
        }
        #endregion
    }

    public class SvenssonConfiguration : NelsonSiegelConfiguration {
        double beta3, gamma2;

        #region PROPERTIES

        public double Gamma2 { get { return gamma2; } set { gamma2 = value; } }
        public double Beta3 { get { return beta3; } set { beta3 = value; } }

        #endregion

        #region CONSTRUCTORS
        /// <summary>
        /// Passes the four shared values to the base constructor and keeps the two extra ones here.
        /// </summary>
        public SvenssonConfiguration(double beta0, double beta1, double beta2, double beta3, double gamma, double gamma2)
            : base(beta0, beta1, beta2, gamma) {
                this.beta3 = beta3;
                this.gamma2 = gamma2;
        }

        /// <summary>
        /// Calls the base parameterless constructor implicitly, so it starts with the Nelson-Siegel
        /// defaults plus Beta3 and Gamma2 at zero.
        /// </summary>
        public SvenssonConfiguration() {
        }
        #endregion

        #region METHODS
        /// <summary>
        /// Overrides the base method, so all six values are saved whatever the type of the reference.
        /// </summary>
        public override bool Save(string path) {
            try {
                using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.None)) {
                    XmlSerializer serializer = new XmlSerializer(typeof(SvenssonConfiguration));
                    serializer.Serialize(fs, this);
                }
                return true;
            } catch (System.Exception) {
                return false;
            }
        }

        /// <summary>
        /// Also overrides the base Load, so callers holding the base type restore all six
        /// parameters.
        /// </summary>
        public override bool Load(string path) {
            try {
                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None)) {
                    SvenssonConfiguration svc;
                    XmlSerializer serializer = new XmlSerializer(typeof(SvenssonConfiguration));
                    // A file written by the base class has a different root element, which makes
                    // this method return false.
                    svc = (SvenssonConfiguration)serializer.Deserialize(fs);
                    this.Beta0 = svc.Beta0;
                    this.Beta1 = svc.Beta1;
                    this.Beta2 = svc.Beta2;
                    this.Gamma = svc.Gamma;
                    this.Beta3 = svc.Beta3;
                    this.Gamma2 = svc.Gamma2;
                }
                return true;
            } catch (System.Exception) { 
                return false;
            }
        }
        #endregion
    }
}
