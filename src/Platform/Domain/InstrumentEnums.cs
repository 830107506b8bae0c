using System;

namespace Brimerel.MIP.Platform.Domain
{
    /// <summary>Priming of the dispensers.</summary>
    public enum AutoPrimeVolume
    {
        None,
        AutoPrime
    }

    /// <summary>Whether the software supports the firmware of the instrument.</summary>
    public enum InstrumentCompatibility
    {
        Supported,
        NotSupported
    }

    /// <summary>Result of a startup check.</summary>
    public enum CheckStatus
    {
        Passed,
        Failed
    }

    /// <summary>Kinds of instrument modules.</summary>
    public enum InstrumentModuleType
    {
        PlateLoader,
        Dispenser,
        OpticUnitModule,
        Tip,
        GasControl
    }

    /// <summary>Kinds of filter containers.</summary>
    public enum FilterContainerType
    {
        FilterWheel
    }

    /// <summary>Shapes of filter containers.</summary>
    public enum FilterContainerShape
    {
        Round
    }

    /// <summary>Measurement technologies of a module.</summary>
    [Flags]
    public enum MeasurementTechnologyTypes
    {
        None = 0,
        PlateParameterUltravioletI = 1,
        PlateParameterVisibleII = 2,
        PlateParameterFluorescenceI = 4,
        PlateParameterLuminescence = 8,
        PlateParameterTimeResolvedFluorU = 16,
        PlateParameterTimeResolvedFluorV = 32,
        PlateParameterTimeResolvedFluorX = 64,
        PlateParameterTimeResolvedFluorY = 128,
        PlateParameterLmDetectorDetect = 256,
        PlateParameterAlphaMethod = 512
    }

    /// <summary>Measurement methods of a module.</summary>
    [Flags]
    public enum MeasurementMethods
    {
        None = 0,
        UltravioletAbsorbance = 1,
        FluorescenceIntensity = 2,
        BottomFluorescence = 4,
        Luminescence = 8,
        ProgrammableTimeResolvedFluorescenceFilter2 = 16,
        ProgrammableTimeResolvedFluorescenceFilter3 = 32,
        ProgrammableTimeResolvedFluorescenceFilter5 = 64,
        ProgrammableTimeResolvedFluorescenceFilter6 = 128,
        ProgrammableTimeResolvedFluorescenceFilter7 = 256,
        LmDetectorDetect = 512,
        Alpha = 1024
    }
}
