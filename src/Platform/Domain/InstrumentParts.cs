using System;
using System.Collections.Generic;

namespace Brimerel.MIP.Platform.Domain
{
    /// <summary>
    /// One module of an instrument description, with its sub-modules and filter containers.
    /// </summary>
    public class InstrumentModule
    {
        /// <summary>Id of the module.</summary>
        public Guid Id { get; set; }
        /// <summary>Kind of module.</summary>
        public InstrumentModuleType InstrumentModuleType { get; set; }
        /// <summary>Plate adapter of a plate loader.</summary>
        public PlateAdapter PlateAdapter { get; set; }
        /// <summary>Display name.</summary>
        public string Name { get; set; }
        /// <summary>Measurement technologies.</summary>
        public MeasurementTechnologyTypes MeasurementTechnologyTypes { get; set; }
        /// <summary>Measurement methods.</summary>
        public MeasurementMethods MeasurementMethods { get; set; }
        /// <summary>Serial number.</summary>
        public string SerialNumber { get; set; }
        /// <summary>Calibration date.</summary>
        public DateTime CalibrationDate { get; set; }
        /// <summary>True when the module was detected but is not configured.</summary>
        public bool IsFromDetectionOnly { get; set; }
        /// <summary>Sub-modules.</summary>
        public ICollection<InstrumentModule> InstrumentModules { get; } = new List<InstrumentModule>();
        /// <summary>Filter containers.</summary>
        public ICollection<FilterContainer> FilterContainers { get; } = new List<FilterContainer>();
        /// <summary>Dispenser number of a tip.</summary>
        public int Dispenser { get; set; }
        /// <summary>Dispenser slope.</summary>
        public int Slope { get; set; }
        /// <summary>Dispenser start speed.</summary>
        public int StartSpeed { get; set; }
        /// <summary>Dispenser top speed.</summary>
        public int TopSpeed { get; set; }
        /// <summary>Dispenser aspirate speed.</summary>
        public int AspirateSpeed { get; set; }
        /// <summary>Dispenser cut-off speed.</summary>
        public int CutOffSpeed { get; set; }
        /// <summary>Syringe size.</summary>
        public int SyringeSize { get; set; }
        /// <summary>Tip type.</summary>
        public int TipType { get; set; }
        /// <summary>Tip position.</summary>
        public int TipPosition { get; set; }
        /// <summary>Pull-back volume.</summary>
        public int PullBackVolume { get; set; }
        /// <summary>When the dispenser parameters were set.</summary>
        public DateTime WhenSet { get; set; }
    }

    /// <summary>
    /// Plate adapter of a plate loader.
    /// </summary>
    public class PlateAdapter
    {
        /// <summary>Adapter number (the plate tray code).</summary>
        public int Number { get; set; }
    }

    /// <summary>
    /// A container of filters, such as a filter wheel.
    /// </summary>
    public class FilterContainer
    {
        /// <summary>Id of the container.</summary>
        public Guid Id { get; set; }
        /// <summary>Kind of container.</summary>
        public FilterContainerType Type { get; set; }
        /// <summary>Shape.</summary>
        public FilterContainerShape Shape { get; set; }
        /// <summary>Number of slots.</summary>
        public int NumSlots { get; set; }
        /// <summary>Filters in the container.</summary>
        public ICollection<Filter> Filters { get; } = new List<Filter>();
    }

    /// <summary>
    /// An optical filter.
    /// </summary>
    public class Filter
    {
        /// <summary>Id of the filter.</summary>
        public Guid Id { get; set; }
        /// <summary>Slot position.</summary>
        public int Position { get; set; }
        /// <summary>Wavelength in nm.</summary>
        public int Wavelength { get; set; }
        /// <summary>Bandwidth in nm.</summary>
        public int Bandwidth { get; set; }
        /// <summary>Name.</summary>
        public string Name { get; set; }
        /// <summary>Installation date.</summary>
        public DateTime InstallationDate { get; set; }
    }

    /// <summary>
    /// Settings of an instrument description that the module tree does not hold.
    /// </summary>
    public class ExtraInstrumentSettings
    {
        /// <summary>Result scaling factor of the Lumino module.</summary>
        public double LuminoScalingFactory { get; set; }
        /// <summary>Alignment date of the Lumino module.</summary>
        public DateTime LuminoAlignmentDate { get; set; }
        /// <summary>Oxygen target in tenths of a percent; int.MinValue when none is set.</summary>
        public int GasControlOxygenLevel { get; set; }
        /// <summary>Carbon dioxide target in tenths of a percent; int.MinValue when none is set.</summary>
        public int GasControlCarbonDioxideLevel { get; set; }
        /// <summary>True when the gas control module is installed.</summary>
        public bool IsGasControlModuleInstalled { get; set; }
    }
}
