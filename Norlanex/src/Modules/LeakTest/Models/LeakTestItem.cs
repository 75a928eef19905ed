/*
 * One recorded pressure reading of a leak test, serialized as LeakTestDataPoint. It also carries
 * the channel and position it came from and the identity and start time of its test and series, so
 * a list of points can be turned into a LeakTestSeries. Copies are made field by field through the
 * internal constructor or with MemberwiseClone, and SetDefaultValues fills sample values.
 */
using Norlanex.Infrastructure.Enums;
using Belrador.MVVM.Interfaces;
using Belrador.MVVM.Models;
using Belrador.MVVM.Models.Base;
using System;
using System.Xml.Serialization;
using Belrador.Common.Utils;

namespace Norlanex.Modules.LeakTest.Models
{
    [Serializable()]
    [XmlType(TypeName = "LeakTestDataPoint")]
    public class LeakTestItem : CollectionItemBase
                              , IFileModel<LeakTestItem>
                              , IShallowCloneable<LeakTestItem>
    {
        #region Constructors

        public LeakTestItem() : base()
        {
        }

        internal LeakTestItem(LeakTestItem copyFrom) : base()
        {
            ClassCopyUtil.CopyFromSame(copyFrom, this);
        }

        #endregion

        #region Properties

        public Channel Channel { get; set; }

        public int Id { get; set; }

        public ChannelPosition Position { get; set; }

        public double Pressure { get; set; }

        public Guid SeriesId { get; set; }

        public Guid TestId { get; set; }

        public string SeriesName { get; set; }

        public DateTime TimeStamp { get; set; }

        public string TestName { get; set; }

        public LeakTestItem ShallowClone()
        {
            // MemberwiseClone copies every field, including those of the base class, into a new
            // object of the same type.
            return this.MemberwiseClone() as LeakTestItem;
        }

        public DateTime TestStartTime { get; set; }

        #endregion

        #region Methods

        public void SetDefaultValues()
        {
            this.Channel = Channel.One;
            this.Id = 1;
            this.Position = ChannelPosition.One;
            this.Pressure = 0;
            // The clock is read twice, so TimeStamp and TestStartTime can differ by a few ticks.
            this.TimeStamp = DateTime.Now;
            this.TestStartTime = DateTime.Now;
            this.SeriesId = Guid.Empty;
            this.SeriesName = "Test Series";
            this.TestId = Guid.Empty;
            this.TestName = "Design Time Test";
        }

        /// <summary>
        /// Callers going through IShallowCloneable get the same shallow copy as the public
        /// ShallowClone.
        /// </summary>
        LeakTestItem IShallowCloneable<LeakTestItem>.ShallowClone()
        {
            return this.MemberwiseClone() as LeakTestItem;
        }

        #endregion
    }
}
