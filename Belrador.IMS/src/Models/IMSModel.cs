using System;
using System.ComponentModel;

using Belrador.IMS.Enums;

namespace Belrador.IMS.Models
{
    /// <summary>
    /// The model IMSController parses replies into: IMSModel_New with the standard command set
    /// (only E7410 cuts values differently) and a PositionChanged event raised when P changes.
    /// </summary>
    public class IMSModel : IMSModel_New
    {
        public IMSModel() : base(InstrumentType.E1900)
        {
        }

        /// <summary>
        /// Raised with the new P text each time the reported position changes.
        /// </summary>
        public event EventHandler<string> PositionChanged;

        protected override void OnPropertyChanged(PropertyChangedEventArgs args)
        {
            base.OnPropertyChanged(args);
            if (args.PropertyName == nameof(P))
            {
                PositionChanged?.Invoke(this, P);
            }
        }
    }
}
