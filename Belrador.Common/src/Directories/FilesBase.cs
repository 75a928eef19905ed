/*
 * Writes text resources from a derived class's ResourceManager to disk, into folders taken from
 * the injected paths object. InstallFile writes to any path and can overwrite. InstallUnicard
 * writes a resource of the same name into the calibration folder as an .xml file, and only when
 * that file is missing.
 */
using System.IO;
using System.Resources;

namespace Belrador.Common.Directories
{
    public abstract class FilesBase<TPaths> where TPaths : IPaths
    {
        public FilesBase(TPaths paths) => this.Paths = paths;
        protected TPaths Paths { get; }

        protected abstract ResourceManager ResourceManager { get; }

        /// <summary>
        /// The path is plain concatenation, so Calibration must already end with a directory
        /// separator. For a Calibration of "C:\X\" and a filename of "m1", it checks "C:\X\m1.xml".
        /// </summary>
        protected bool DoesUnicardModelExist(string filename) => File.Exists(string.Format("{0}{1}.xml", this.Paths.Calibration, filename)) ? true : false;

        /// <summary>
        /// With overwriteExisting false, an existing file is left as it is, so repeated installs
        /// keep user edits.
        /// </summary>
        protected void InstallFile(string filepath, string resourcename, bool overwriteExisting = false)
        {
            if (overwriteExisting)
            {
                File.WriteAllText(filepath, this.ResourceManager.GetString(resourcename));
            }
            else
            {
                if (!File.Exists(filepath))
                {
                    File.WriteAllText(filepath, this.ResourceManager.GetString(resourcename));
                }
            }
        }

        protected void InstallUnicard(string filename)
        {
            if (!this.DoesUnicardModelExist(filename))
            {
                this.CopyUnicardModel(filename);
            }
        }

        private void CopyUnicardModel(string filename)
        {
            // The resource key is the bare filename, while the file on disk gets an .xml suffix.
            File.WriteAllText(string.Format("{0}{1}.xml", this.Paths.Calibration, filename), this.ResourceManager.GetString(filename));
        }
    }
}
