namespace Galrovo.Path
{
    /// <summary>
    /// Specifies the calibration mathematical method to be used in robotic path calibration.
    /// </summary>
    public enum CalibMethod
    {
        /// <summary>
        /// Calibration using distance-angle method
        /// </summary>
        DIS_ANGLE = 0,
        /// <summary>
        /// Calibration using hand-eye method
        /// </summary>
        HAND_EYE = 1
    }
}
