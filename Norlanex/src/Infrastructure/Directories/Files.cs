/*
 * Exposes one shared file helper, built on the shared Paths instance and this application's
 * resource manager, whose InstallUnicards passes the single name "Unicard20" to the base
 * installer.
 */
using System.Resources;

using Belrador.Common.Directories;

namespace Norlanex.Infrastructure.Directories
{
    internal sealed class Files : FilesBase<Paths>
    {
        static Files()
        {
            Current = new Files();
        }

        private Files() 
            : base(Paths.Current)
        {
        }

        public static Files Current { get; private set; }
        
        protected override ResourceManager ResourceManager
        {
            get { return Norlanex.Properties.Resources.ResourceManager; }
        }

        public void InstallUnicards()
        {
            InstallUnicard("Unicard20");
        }
    }
}
