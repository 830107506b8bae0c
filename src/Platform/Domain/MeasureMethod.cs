namespace Brimerel.MIP.Platform.Domain
{
    /// <summary>
    /// Measurement methods. Values 0 to 12 are the hardware methods, numbered as the feature codes of
    /// the configuration reports; the methods of the protocol steps follow.
    /// </summary>
    public enum MeasureMethod
    {
        TopFluorescence = 0,
        BottomFluorescence = 1,
        Luminescence = 2,
        ProgrammableTimeResolvedFluorescenceFilter2 = 3,
        ProgrammableTimeResolvedFluorescenceFilter7 = 4,
        Alpha = 5,
        Transmission = 6,
        ExtraLayerOptics = 7,
        FarRed = 8,
        FluorescenceKinetic = 9,
        TlKinetic = 10,
        TlEndpoint = 11,
        TlSpectrum = 12,

        FI_Top = 13,
        FI_Bot = 14,
        OD = 15,
        LUM_Flash = 16,
        LUM_Scan = 17,
        TRF_Top = 18,
        TRF_Bot = 19,
        TRF_FilterFlash = 20,
        ALPHA_BOTH = 21
    }
}
