using System;
using System.Collections.Generic;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.Platform.Instrument;
using Brimerel.MIP.Reader.VarioskanFlash.Instrument.Resources;

namespace Brimerel.MIP.Reader.VarioskanFlash.Instrument
{
    /// <summary>
    /// Keeps the data of the reader's reports, as the command mapper stores it from the report replies,
    /// and builds the report sections from it. Each collection is filled by its Add method (a repeated key
    /// replaces the earlier value) and emptied by its Clear method or by ClearAllReportData.
    /// </summary>
    public class ReportDataBuilder
    {
        /// <summary>
        /// Creates the builder for an instrument.
        /// </summary>
        /// <param name="instrument">The instrument whose reports are built.</param>
        public ReportDataBuilder(IInstrument instrument)
        {
            Instrument = instrument;
        }

        /// <summary>The instrument whose reports are built.</summary>
        protected IInstrument Instrument { get; }

        /// <summary>Relative intensity of the flash lamp.</summary>
        public float FlashLampRelativeIntensity { get; set; }

        /// <summary>Startup check results by check id.</summary>
        protected Dictionary<int, CheckStatus> StartupChecks { get; } = new Dictionary<int, CheckStatus>();
        /// <summary>Result scaling factors and their dates by method.</summary>
        protected Dictionary<MeasureMethod, Tuple<double, DateTime>> ResultScalingFactors { get; } = new Dictionary<MeasureMethod, Tuple<double, DateTime>>();
        /// <summary>PMT voltages and their dates by method.</summary>
        protected Dictionary<MeasureMethod, Tuple<double, DateTime>> PMTVoltages { get; } = new Dictionary<MeasureMethod, Tuple<double, DateTime>>();
        /// <summary>Motor positions in steps.</summary>
        protected Dictionary<InstrumentCmdParser.ActualMotorPosSteps, int> ActualMotorPosSteps { get; } = new Dictionary<InstrumentCmdParser.ActualMotorPosSteps, int>();
        /// <summary>Factory calibration values.</summary>
        protected Dictionary<InstrumentCmdParser.MeasurementParamsFactoryCalibrationData, string> MeasurementParamsFactoryCalibrationData { get; } = new Dictionary<InstrumentCmdParser.MeasurementParamsFactoryCalibrationData, string>();
        /// <summary>LumiSens dynamic range voltages.</summary>
        protected Dictionary<InstrumentCmdParser.MeasurementParamsDynRangeVoltagesLumiSens, string> MeasurementParamsDynRangeVoltagesLumiSens { get; } = new Dictionary<InstrumentCmdParser.MeasurementParamsDynRangeVoltagesLumiSens, string>();
        /// <summary>Bandwidth selection values.</summary>
        protected Dictionary<InstrumentCmdParser.MeasurementParamsBandwidthSelection, int> MeasurementParamsBandwidthSelection { get; } = new Dictionary<InstrumentCmdParser.MeasurementParamsBandwidthSelection, int>();
        /// <summary>Emission dynamic range voltages.</summary>
        protected Dictionary<InstrumentCmdParser.MeasurementParamsDynRangeVoltagesEmission, int> MeasurementParamsDynRangeVoltagesEmission { get; } = new Dictionary<InstrumentCmdParser.MeasurementParamsDynRangeVoltagesEmission, int>();
        /// <summary>Plate motor values.</summary>
        protected Dictionary<InstrumentCmdParser.PlateMotors, string> MechAndElectParamsPlateMotors { get; } = new Dictionary<InstrumentCmdParser.PlateMotors, string>();
        /// <summary>Grating offsets.</summary>
        protected Dictionary<InstrumentCmdParser.GratingControls, int> MechAndElectParamsGratingControlsOffset { get; } = new Dictionary<InstrumentCmdParser.GratingControls, int>();
        /// <summary>Grating home references.</summary>
        protected Dictionary<InstrumentCmdParser.GratingControls, int> MechAndElectParamsGratingControlsHomeReference { get; } = new Dictionary<InstrumentCmdParser.GratingControls, int>();
        /// <summary>Grating constants.</summary>
        protected Dictionary<InstrumentCmdParser.GratingControls, int> MechAndElectParamsGratingControlsConst { get; } = new Dictionary<InstrumentCmdParser.GratingControls, int>();
        /// <summary>Temperature A/D offsets and limits.</summary>
        protected Dictionary<InstrumentCmdParser.MechAndElectParamsTemperatureADOffsetsLimits, int> MechAndElectParamsTemperatureADOffsetsLimits { get; } = new Dictionary<InstrumentCmdParser.MechAndElectParamsTemperatureADOffsetsLimits, int>();
        /// <summary>Heating elements.</summary>
        protected Dictionary<InstrumentCmdParser.TemperatureElements, HeatingElement> MechAndElectParamsHeatingElements { get; } = new Dictionary<InstrumentCmdParser.TemperatureElements, HeatingElement>();
        /// <summary>Default plate parameters.</summary>
        protected Dictionary<InstrumentCmdParser.MechAndElectParamsDefaultPlateParams, int> MechAndElectParamsDefaultPlateParams { get; } = new Dictionary<InstrumentCmdParser.MechAndElectParamsDefaultPlateParams, int>();

        /// <summary>Stores a startup check result.</summary>
        public void AddStartupCheck(int item, CheckStatus status) => StartupChecks[item] = status;
        /// <summary>Removes the startup check results.</summary>
        public void ClearStartupChecks() => StartupChecks.Clear();
        /// <summary>Stores the result scaling factor of a method.</summary>
        public void AddResultScalingFactor(MeasureMethod method, double factor, DateTime date) => ResultScalingFactors[method] = Tuple.Create(factor, date);
        /// <summary>Removes the result scaling factors.</summary>
        public void ClearResultScalingFactors() => ResultScalingFactors.Clear();
        /// <summary>Stores the PMT voltage of a method.</summary>
        public void AddPMTVoltage(MeasureMethod method, double voltage, DateTime date) => PMTVoltages[method] = Tuple.Create(voltage, date);
        /// <summary>Removes the PMT voltages.</summary>
        public void ClearPMTVoltages() => PMTVoltages.Clear();
        /// <summary>Stores a motor position.</summary>
        public void AddActualMotorPosStep(InstrumentCmdParser.ActualMotorPosSteps motor, int steps) => ActualMotorPosSteps[motor] = steps;
        /// <summary>Removes the motor positions.</summary>
        public void ClearActualMotorPosSteps() => ActualMotorPosSteps.Clear();
        /// <summary>Stores a factory calibration value.</summary>
        public void AddMeasurementParamsFactoryCalibrationData(InstrumentCmdParser.MeasurementParamsFactoryCalibrationData item, string value) => MeasurementParamsFactoryCalibrationData[item] = value;
        /// <summary>Removes the factory calibration values.</summary>
        public void ClearMeasurementParamsFactoryCalibrationData() => MeasurementParamsFactoryCalibrationData.Clear();
        /// <summary>Stores a LumiSens dynamic range voltage.</summary>
        public void AddMeasurementParamsDynRangeVoltagesLumiSens(InstrumentCmdParser.MeasurementParamsDynRangeVoltagesLumiSens item, string value) => MeasurementParamsDynRangeVoltagesLumiSens[item] = value;
        /// <summary>Removes the LumiSens dynamic range voltages.</summary>
        public void ClearMeasurementParamsDynRangeVoltagesLumiSens() => MeasurementParamsDynRangeVoltagesLumiSens.Clear();
        /// <summary>Stores a bandwidth selection value.</summary>
        public void AddMeasurementParamsBandwidthSelection(InstrumentCmdParser.MeasurementParamsBandwidthSelection selection, int value) => MeasurementParamsBandwidthSelection[selection] = value;
        /// <summary>Removes the bandwidth selection values.</summary>
        public void ClearMeasurementParamsBandwidthSelection() => MeasurementParamsBandwidthSelection.Clear();
        /// <summary>Stores an emission dynamic range voltage.</summary>
        public void AddMeasurementParamsDynRangeVoltagesEmission(InstrumentCmdParser.MeasurementParamsDynRangeVoltagesEmission item, int value) => MeasurementParamsDynRangeVoltagesEmission[item] = value;
        /// <summary>Removes the emission dynamic range voltages.</summary>
        public void ClearMeasurementParamsDynRangeVoltagesEmission() => MeasurementParamsDynRangeVoltagesEmission.Clear();
        /// <summary>Stores a plate motor value.</summary>
        public void AddMechAndElectParamsPlateMotor(InstrumentCmdParser.PlateMotors item, string value) => MechAndElectParamsPlateMotors[item] = value;
        /// <summary>Removes the plate motor values.</summary>
        public void ClearMechAndElectParamsPlateMotors() => MechAndElectParamsPlateMotors.Clear();

        /// <summary>Stores the offset, home reference and constant of a grating.</summary>
        public void AddMechAndElectParamsGratingControl(InstrumentCmdParser.GratingControls grating, int offset, int homeReference, int constant)
        {
            MechAndElectParamsGratingControlsOffset[grating] = offset;
            MechAndElectParamsGratingControlsHomeReference[grating] = homeReference;
            MechAndElectParamsGratingControlsConst[grating] = constant;
        }

        /// <summary>Removes the grating values.</summary>
        public void ClearMechAndElectParamsGratingControls()
        {
            MechAndElectParamsGratingControlsOffset.Clear();
            MechAndElectParamsGratingControlsHomeReference.Clear();
            MechAndElectParamsGratingControlsConst.Clear();
        }

        /// <summary>Stores a temperature A/D offset or limit.</summary>
        public void AddMechAndElectParamsTemperatureADOffsetsLimit(InstrumentCmdParser.MechAndElectParamsTemperatureADOffsetsLimits item, int value) => MechAndElectParamsTemperatureADOffsetsLimits[item] = value;
        /// <summary>Removes the temperature A/D offsets and limits.</summary>
        public void ClearMechAndElectParamsTemperatureADOffsetsLimits() => MechAndElectParamsTemperatureADOffsetsLimits.Clear();
        /// <summary>Stores a heating element.</summary>
        public void AddMechAndElectParamsHeatingElement(InstrumentCmdParser.TemperatureElements element, HeatingElement value) => MechAndElectParamsHeatingElements[element] = value;
        /// <summary>Removes the heating elements.</summary>
        public void ClearMechAndElectParamsHeatingElements() => MechAndElectParamsHeatingElements.Clear();
        /// <summary>Stores a default plate parameter.</summary>
        public void AddMechAndElectParamsDefaultPlateParam(InstrumentCmdParser.MechAndElectParamsDefaultPlateParams item, int value) => MechAndElectParamsDefaultPlateParams[item] = value;
        /// <summary>Removes the default plate parameters.</summary>
        public void ClearMechAndElectParamsDefaultPlateParams() => MechAndElectParamsDefaultPlateParams.Clear();

        /// <summary>
        /// Empties every collection, so nothing from a previous read remains in the next report.
        /// </summary>
        public virtual void ClearAllReportData()
        {
            FlashLampRelativeIntensity = 0;
            ClearStartupChecks();
            ClearResultScalingFactors();
            ClearPMTVoltages();
            ClearActualMotorPosSteps();
            ClearMeasurementParamsFactoryCalibrationData();
            ClearMeasurementParamsDynRangeVoltagesLumiSens();
            ClearMeasurementParamsBandwidthSelection();
            ClearMeasurementParamsDynRangeVoltagesEmission();
            ClearMechAndElectParamsPlateMotors();
            ClearMechAndElectParamsGratingControls();
            ClearMechAndElectParamsTemperatureADOffsetsLimits();
            ClearMechAndElectParamsHeatingElements();
            ClearMechAndElectParamsDefaultPlateParams();
        }

        /// <summary>
        /// Builds the data of a report section. The base data have no graphs; the General section lists the
        /// startup check results, and the other sections are left to the derived builder.
        /// </summary>
        /// <param name="type">The section.</param>
        /// <returns>The section data.</returns>
        public virtual ReportData BuildData(ReportType type)
        {
            var data = new ReportData { ReportType = type };
            if (type == ReportType.General && StartupChecks.Count > 0)
            {
                var section = new ReportSection { SubHeader = Vario_Instrument.REP_GeneralStartupChecksHeader };
                section.TableHeaders.Add(Vario_Instrument.REP_GeneralStartupCheck);
                section.TableHeaders.Add(Vario_Instrument.REP_GeneralStartupCheckStatus);
                foreach (var check in StartupChecks)
                {
                    var tableData = new TableData { Id = check.Key, IdString = GetLocalizedStartupCheckName(check.Key) };
                    tableData.Values.Add(Vario_Instrument.ResourceManager.GetString(check.Value.ToString()));
                    section.TableDatas.Add(check.Key, tableData);
                }
                data.Sections.Add(section);
            }
            return data;
        }

        /// <summary>
        /// Gets the name of a startup check.
        /// </summary>
        /// <param name="item">Check id.</param>
        /// <returns>The name.</returns>
        protected virtual string GetLocalizedStartupCheckName(int item)
        {
            return string.Format(Vario_Instrument.StartupCheck_Item, item);
        }
    }
}
