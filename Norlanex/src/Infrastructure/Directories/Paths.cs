/*
 * Supplies the shared folder layout rooted at C:\, nesting application data in a "1900" folder
 * under the base Data folder and adding Benchmarks and Diagnostics folders beneath that.
 */
using Belrador.Common.Directories;

namespace Norlanex.Infrastructure.Directories
{
    internal sealed class Paths: PathsBase
    {
        static Paths()
        {
            Current = new Paths();
        }

        private Paths()
            : base(@"C:\")
        {
        }

        public static Paths Current { get; private set; }

        public override string ApplicationData
        {
            get { return Combine(Data, string.Format(@"{0}\", "1900")); }
        }

        public string Benchmarks
        {
            get { return Combine(ApplicationData, @"Benchmarks\"); }
        }

        public string Diagnostics
        {
            get { return Combine(ApplicationData, @"Diagnostics\"); }
        }

        /// <summary>
        /// Sequences comes from the base class; the three folders here are created first, then the
        /// base creates its own set.
        /// </summary>
        public override void CreateDirectories()
        {
            base.CreateDirectory(Sequences);
            base.CreateDirectory(Benchmarks);
            base.CreateDirectory(Diagnostics);
            
            base.CreateDirectories();
        }
    }
}
