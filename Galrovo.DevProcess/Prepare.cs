/*
 * Runs a short preparation sequence, one step per LoopCall, while the system state is PREPARE. The
 * first call moves IDLE to INIT_OFFSET, the second moves it to INIT_OFFSET_WAIT, and the third
 * sets the system state to FIND_NEXT_ENABLED_WP.
 */
using Galrovo.Platform;

namespace Galrovo.DevProcess
{
    public class Prepare
    {
        public enum STA
        {
            IDLE = 0,
            INIT_OFFSET,
            INIT_OFFSET_WAIT,
        };
        
        STA mySta = STA.IDLE;

        SharePara mySharePara = new SharePara();

        public Prepare(ref SharePara sharePara)
        {
            mySharePara = sharePara;
        }

        void OnInitOffset()
        {
            mySta = STA.INIT_OFFSET_WAIT;
        }

        void OnInitOffsetWait(ref SYS_STA sysSta)
        {
            sysSta = SYS_STA.FIND_NEXT_ENABLED_WP;
        }

        public void LoopCall(ref SYS_STA sysSta)
        {
            // Any other system state resets the sequence, so the next entry into PREPARE starts
            // again from IDLE.
            if (SYS_STA.PREPARE != sysSta)
            {
                mySta = STA.IDLE;
                return;
            }

            switch (mySta)
            {
                case STA.IDLE:
                    mySta = STA.INIT_OFFSET;
                    break;
                case STA.INIT_OFFSET:
                    OnInitOffset();
                    break;
                case STA.INIT_OFFSET_WAIT:
                    OnInitOffsetWait(ref sysSta);
                    break;
                default:
                    break;
            }
        }
    }

}
