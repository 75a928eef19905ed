/*
 * Converts Channel values to and from display text and a byte. One maps to "1" or 1 and Two maps
 * to "2" or 2, in both directions. Anything else becomes "None", 0 or Channel.None.
 */
using Norlanex.Infrastructure.Enums;




namespace Norlanex.Infrastructure.Extensions
{

    public static class ChannelExtensions
    {

        #region...[Methods]...

        /// <summary>
        /// Any value other than One or Two, including None, falls through to the default and yields
        /// "None".
        /// </summary>
        public static string GetDisplayName( this Channel channel )
        {
            switch ( channel )
            {
                
                case Channel.One:
                    {
                        return "1";
                    }
                
                case Channel.Two:
                    {
                        return "2";
                    }

                default:
                {
                        return "None";
                }
            }

        }

        #endregion

        #region...[Methods]...

        /// <summary>Returns a byte based on passed channel.</summary>
        /// <param name="channel"></param>
        /// <returns></returns>
        public static byte ToByte(this Channel channel)
        {
            switch (channel)
            {
                case Channel.One:
                    {
                        return 1;
                    }
                case Channel.Two:
                    {
                        return 2;
                    }

            }

            // Reached for None or any value not handled above, so 0 stands for no channel;
            // 0.ToChannel() gives back Channel.None.
            return 0;
        }

        #endregion

        #region...[Methods]...

        public static Channel ToChannel( this byte value )
        {
            
            if ( value == 1)
            {
                return Channel.One;
            }
            if ( value == 2 )
            {
                return Channel.Two;
            }
            
            // Any byte other than 1 or 2 maps to None; for example, 0 and 3 both do.
            return Channel.None;
        }

        public static Channel ToChannel(this string value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return Channel.None;
            }

            // Matching is exact, so " 1" and "01" return None, as does the "None" text produced by
            // GetDisplayName.
            if (value.Equals("1"))
            {
                return Channel.One;
            }

            if (value.Equals("2"))
            {
                return Channel.Two;
            }

            return Channel.None;
        }

        #endregion

    }

}
