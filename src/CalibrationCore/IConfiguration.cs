using System.Linq;

namespace CalibrationCore
{
    /// <summary>
    /// Persists curve parameters to a file path, returning false rather than throwing on failure.
    /// </summary>
    public interface IConfiguration
    {
        /// <summary>
        /// This method will save the configuration.
        /// </summary>
        /// <param name="path"> This is the path to the file containing the configuration. </param>
        /// <returns> False if the configuration was not saved. </returns>
        bool Save(string path);

        /// <summary>
        /// This method will load a configuration from a file.
        /// </summary>
        /// <param name="path"> This is the path to the file containing the configuration. </param>
        /// <returns> False if the configuration was not loaded. </returns>
        bool Load(string path);
    }
}
