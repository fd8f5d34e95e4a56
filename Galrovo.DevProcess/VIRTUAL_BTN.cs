/*
 * Lists the virtual button commands: run control, forward, reverse and release for each of X, Y
 * and Z, fire, shield and pressor toggles, cleaning, and CLEAR_WORKING_STA.
 */
namespace Galrovo.DevProcess
{
    public enum VIRTUAL_BTN
    {
        NONE,

        START,
        STOP,
        RESET,

        X_FWD,
        X_REV,
        X_RELEASE,
        Y_FWD,
        Y_REV,
        Y_RELEASE,
        Z_FWD,
        Z_REV,
        Z_RELEASE,

        FIRE_ON,
        FIRE_OFF,
        SHIELD_ON,
        SHIELD_OFF,
        PRESSOR_ON,
        PRESSOR_OFF,
        CLEAN,

        CLEAR_WORKING_STA,
    }
}
