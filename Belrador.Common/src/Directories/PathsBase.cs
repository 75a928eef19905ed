/*
 * Builds the fixed folder layout by joining strings. SmartLabs sits directly on the install disk,
 * with Applications and Data beneath it. Methods, Sequences, Calibration, Configuration, Database
 * and Logs sit beneath the ApplicationData folder that a derived class supplies. Every segment
 * ends in a backslash, so each result is a folder path ready for another segment or a file name.
 * CreateDirectories creates the whole layout.
 */
using System.IO;

namespace Belrador.Common.Directories
{
    public abstract class PathsBase : IPaths
    {
        private readonly string _InstallDisk = @"C:\";

        /// <summary>
        /// The constructor's argument replaces the field's initial value. The disk string must end
        /// with a separator; for "D:\", SmartLabs becomes "D:\SmartLabs\".
        /// </summary>
        public PathsBase(string installDisk = @"C:\") => this._InstallDisk = installDisk;
        protected const string CALIBRATION = @"Calibration\";
        protected const string CONFIGURATION = @"Configuration\";
        protected const string METHODS = @"Methods\";
        protected const string SEQUENCES = @"Sequences\";
        protected const string LOGS = @"Logs\";

        private const string APPLICATIONS = @"Applications\";

        private const string DATA = @"Data\";

        private const string DATABASE = @"Database\";
        private const string SMARTLABS = @"SmartLabs\";
        /// <summary>
        /// Most folders are appended to this value without a separator, so an implementation must
        /// end it with a backslash.
        /// </summary>
        public abstract string ApplicationData { get; }

        public string Database { get => this.Combine(this.ApplicationData, DATABASE); }

        public string Applications => this.Combine(this.SmartLabs, APPLICATIONS);
        public string Calibration { get => this.Combine(this.ApplicationData, CALIBRATION); }

        public string Sequences => this.Combine(this.ApplicationData, SEQUENCES);

        public string Configuration { get => this.Combine(this.ApplicationData, CONFIGURATION); }

        public string Data => this.Combine(this.SmartLabs, DATA);

        public string Methods => this.Combine(this.ApplicationData, METHODS);
        public string Logs { get => this.Combine(this.ApplicationData, LOGS); }

        public string SmartLabs => this.DiskCombine(SMARTLABS);

        /// <summary>
        /// Parents come before children in this list, though Directory.CreateDirectory would also
        /// create any missing parents itself. The method is virtual so a derived layout can add
        /// folders.
        /// </summary>
        public virtual void CreateDirectories()
        {
            this.CreateDirectory(this.SmartLabs);
            this.CreateDirectory(this.Applications);
            this.CreateDirectory(this.Data);
            this.CreateDirectory(this.ApplicationData);
            this.CreateDirectory(this.Methods);
            this.CreateDirectory(this.Sequences);
            this.CreateDirectory(this.Calibration);
            this.CreateDirectory(this.Configuration);
            this.CreateDirectory(this.Database);
            this.CreateDirectory(this.Logs);
        }

        /// <summary>
        /// This does not insert a separator the way Path.Combine would; the prefix must supply it.
        /// For example, "C:\SmartLabs\" plus "Data\" gives "C:\SmartLabs\Data\".
        /// </summary>
        protected string Combine(string prefix, string suffix) => string.Format("{0}{1}", prefix, suffix);

        protected void CreateDirectory(string path)
        {
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }
        }

        protected string DiskCombine(string path) => string.Format("{0}{1}", this._InstallDisk, path);
    }
}
