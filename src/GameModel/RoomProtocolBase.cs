/*
 * Parses a begin-play message into TBeginPlay: field 3 is the dealer index and field 4 the action
 * count; a short list or a non-numeric field throws.
 */
using System.Collections.Generic;

namespace GameModel
{
    public class RoomProtocolBase
    {
        public static TBeginPlay ParseBeginPlay(List<string> strList)
        {
            return new TBeginPlay
            {
                ActionTimes = int.Parse(strList[4]),
                DelearIndex = int.Parse(strList[3])
            };
        }
    }
}
