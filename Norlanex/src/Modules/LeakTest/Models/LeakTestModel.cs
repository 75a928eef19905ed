/*
 * Serializable container of leak test data points, written to XML as LeakTestData. Its clone
 * methods call the base helpers and cast, returning null if the base result is not a
 * LeakTestModel.
 */
using Belrador.MVVM.Interfaces;
using Belrador.MVVM.Models.Base;
using System;
using System.Xml.Serialization;

namespace Norlanex.Modules.LeakTest.Models
{
    [Serializable()]
    [XmlType(TypeName = "LeakTestData")]
    public class LeakTestModel : CollectionModelBase<LeakTestCollection, LeakTestItem>
    {
        #region Methods

        public LeakTestModel DeepClone()
        {
            return base.InternalDeepClone() as LeakTestModel;
        }

        public LeakTestModel ShallowClone()
        {
            return base.InternalShallowClone() as LeakTestModel;
        }

        #endregion
    }
}
