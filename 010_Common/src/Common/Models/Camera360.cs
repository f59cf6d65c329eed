namespace Common.Models
{
    /// <summary>
    /// The 360 cameras the app knows; MissingModel when the model could not be told.
    /// </summary>
    public enum Camera360
    {
        MissingModel,
        V,
        ThetaV,
        ThetaZ1,
        ThetaXL,
        YI,
        RicohThetaX,
        RicohThetaZ1,
        /// <summary>
        /// The site-walk guide's names for the Z1 and the X.
        /// </summary>
        RicohTheta360 = RicohThetaZ1,
        RicohTheta360X = RicohThetaX
    }
}
