/*
 * The base constructor builds four file-extension strings once, by calling the abstract Build
 * methods that derived classes implement, and exposes them as read-only properties. These calls
 * run before any derived constructor body, so a Build method or InstrumentName must not depend on
 * fields that a derived constructor assigns.
 */
namespace Belrador.Common.Directories
{
    public abstract class FileExtensionsBase
    {
        protected const string DEFAULT_CONFIG_EXTENSION = "Config";
        protected const string DEFAULT_METHOD_EXTENSION = "Method";

        protected const string DEFAULT_OVERRIDE_EXTENSION = "Override";

        protected const string DEFAULT_SEQUENCE_EXTENSION = "Seq";

        public FileExtensionsBase()
        {

            this.Configuration = this.BuildConfigurationFileExtension();
            this.Override = this.BuildOverrideFileExtension();
            this.Method = this.BuildMethodFileExtension();
            this.Sequence = this.BuildSequenceFileExtension();
        }
        public string Configuration { get; }
        public string Method { get; }
        public string Override { get; }
        public string Sequence { get; }

        public abstract string InstrumentName { get; }

        public abstract string BuildConfigurationFileExtension();

        public abstract string BuildMethodFileExtension();

        public abstract string BuildOverrideFileExtension();

        public abstract string BuildSequenceFileExtension();

        /// <summary>
        /// For an InstrumentName of "Abc" and an extension of "Seq", this returns "Abc.Seq".
        /// </summary>
        protected string GetFileExtension(string extension) => InstrumentName + "." + extension;
    }
}
