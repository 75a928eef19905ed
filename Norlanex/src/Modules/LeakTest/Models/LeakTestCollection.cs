/*
 * Typed collection of leak test data points held by LeakTestModel, adding nothing to the base
 * collection.
 */
using Belrador.MVVM.Models.Base;

namespace Norlanex.Modules.LeakTest.Models
{
    public sealed class LeakTestCollection : CollectionBase<LeakTestItem>
    {
        #region Contructors

        public LeakTestCollection() : base()
        {
        }

        #endregion
    }
}
