using System;

namespace Norlanex.Infrastructure.Models;

/// <summary>
/// Represents the method that will handle the channel pressure 
/// updated event.
/// </summary>
public delegate void ChannelPressureUpdatedEventHandler(DateTimeOffset timeStamp, double psia, double psig, int dac);
