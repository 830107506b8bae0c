using System;
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;

namespace Brimerel.MIP.Reader.Alpha.Domain
{
    /// <summary>
    /// A filter of the LAT module.
    /// </summary>
    public class FilterDefinition
    {
        /// <summary>
        /// Filter position.
        /// </summary>
        public uint FilterPosition { get; set; }

        /// <summary>
        /// Wavelength of the filter.
        /// </summary>
        public uint Wavelength { get; set; }

        /// <summary>
        /// Bandwidth of the filter.
        /// </summary>
        public uint Bandwidth { get; set; }

        /// <summary>
        /// Description of the filter.
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Creation time of the filter.
        /// </summary>
        public DateTime TimeStamp { get; set; }
    }

    /// <summary>
    /// Deletes and adds filters of the LAT module.
    /// </summary>
    public class DefineFiltersProcedure : IInstrumentProcedure
    {
        /// <inheritdoc />
        public InstrumentAsyncProcedures Procedure { get { return InstrumentAsyncProcedures.DefineLuminometricFilters; } }

        /// <summary>
        /// Filters to delete.
        /// </summary>
        public IEnumerable<FilterDefinition> Deleted { get; set; } = new List<FilterDefinition>();

        /// <summary>
        /// Filters to add.
        /// </summary>
        public IEnumerable<FilterDefinition> Added { get; set; } = new List<FilterDefinition>();
    }

    /// <summary>
    /// Updates the gas control targets, in tenths of a percent; null for no target.
    /// </summary>
    public class ExtraDataUpdateProcedure : IInstrumentProcedure
    {
        /// <inheritdoc />
        public InstrumentAsyncProcedures Procedure { get { return InstrumentAsyncProcedures.GasControlParameterUpdate; } }

        /// <summary>
        /// Target oxygen level.
        /// </summary>
        public int? GasControlOxygenLevel { get; set; }

        /// <summary>
        /// Target carbon dioxide level.
        /// </summary>
        public int? GasControlCarbonDioxideLevel { get; set; }
    }

    /// <summary>
    /// Calibrates the LAT module and stores the serial numbers of its modules.
    /// </summary>
    public class LATModuleCalibrationProcedure : IInstrumentProcedure
    {
        /// <inheritdoc />
        public InstrumentAsyncProcedures Procedure { get { return InstrumentAsyncProcedures.LATModuleCalibration; } }

        /// <summary>
        /// Serial number of the Lumino module.
        /// </summary>
        public string LATLuminoSerialNumber { get; set; }

        /// <summary>
        /// Serial number of the TRF module.
        /// </summary>
        public string LATTRFSerialNumber { get; set; }

        /// <summary>
        /// Serial number of the Alpha module.
        /// </summary>
        public string LATAlphaSerialNumber { get; set; }
    }
}
