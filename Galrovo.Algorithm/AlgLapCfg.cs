/*
 * Lap-groove settings that mark themselves as the lap groove type when constructed, and a data
 * holder with a resample buffer, a count and a flag.
 */
using Galrovo.Platform;

namespace Galrovo.Algorithm
{
    public class AlgLapCfg:AlgCfg
    {
        public ushort heightDif;
        public ushort stepWidth;
        public SearchDirection searchDir;
        public AlgLapFuncType funcType;
        public RecogPosition recogPosition;
        public AlgLapCfg()
        {
            grooveType = GrooveType.Lap;
        }
    }

    public class AlgLapData
    {
        /// <summary>
        /// Every instance allocates 1280 entries up front, whatever the count field holds.
        /// </summary>
        public ushort[] dataResample = new ushort[1280];
        public ushort dataResampleNum;
        public bool isDataIntegrity;
    }
}
