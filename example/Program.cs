/*
 * Runs one job from the command line against a simulated Alpha reader and prints each command
 * string sent and each result returned. Main builds the reader, the driver's Instrument and its
 * CommandMapper, and hooks the handshake and procedure events to print methods. It then performs
 * the handshake, runs the chosen job, and says goodbye. Run and Measure pass command queues
 * through the mapper, then print and clear the reader's command log, so each printed line lists
 * only the commands of that call. Every helper uses the three static fields, so Main must set them
 * first.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.Platform.Instrument;
using Brimerel.MIP.Reader.Alpha.Domain;
using Brimerel.MIP.Reader.Alpha.Instrument;
using Brimerel.MIP.Reader.Alpha.Stubs;
using Brimerel.MIP.Reader.Domain;
using Brimerel.MIP.Reader.Instrument;
using Brimerel.MIP.Reader.VarioskanFlash.Instrument;
using AlphaInstrument = Brimerel.MIP.Reader.Alpha.Instrument.Instrument;
using CommandMapper = Brimerel.MIP.Reader.Alpha.Instrument.CommandMapper;
using ExecutableStepCreator = Brimerel.MIP.Reader.Alpha.Instrument.ExecutableStepCreator;
using InstrumentCmdParser = Brimerel.MIP.Reader.Alpha.Instrument.InstrumentCmdParser;

namespace Brimerel.MIP.Reader.Alpha.Example
{
    /// <summary>
    /// The host's part: creates the reader's stand-in from its files and the driver's Instrument, CommandMapper and
    /// ExecutableStepCreator, connects, runs the job named on the command line, disconnects and prints what came back.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// Printed when no job is given or the job name is unknown; in both cases Main returns 1.
        /// </summary>
        private const string Usage = "jobs: describe | measure <lum|lum-filtered|alpha|trf|fi|fi-spectrum|od|od-spectrum|microscopic|lum-scan|trf-spectrum>"
                                     + " | report <general|factory|dynamic|alpha> | filters | gas <o2> <co2> | calibrate <lumino> <trf> <alpha> | plate | error <code>";

        /// <summary>
        /// Shared by Main, Run and Measure, which read its Commands log and clear it after each
        /// print.
        /// </summary>
        private static SimulatedReader _reader;
        private static AlphaInstrument _instrument;
        private static CommandMapper _mapper;

        /// <summary>
        /// Exit code 0 means the job ran and goodbye was sent; 1 means a missing or unknown job,
        /// which sends nothing.
        /// </summary>
        private static int Main(string[] args)
        {
            if (args.Length == 0)
            {
                Console.WriteLine(Usage);
                return 1;
            }
            // Both files are looked up next to the executable, not in the working directory.
            _reader = new SimulatedReader(Path.Combine(AppContext.BaseDirectory, "alpha-reader.settings"), Path.Combine(AppContext.BaseDirectory, "plate.txt"));
            _instrument = new AlphaInstrument(_reader, null);
            _mapper = new CommandMapper(_instrument);
            // The handlers are attached before the handshake runs, so that the handshake's own
            // event is printed.
            _instrument.HandshakeDone += (s, e) => PrintHandshake(e);
            _instrument.ProcedureDone += (s, e) => PrintProcedure(e);

            _mapper.Execute(_mapper.Handshake());
            _mapper.Execute(_mapper.PostHandshakeCommands());
            // Handshake traffic is dropped here so that the first printed "sent:" line holds only
            // the job's commands.
            _reader.Commands.Clear();
            switch (args[0])
            {
                case "describe":
                    PrintModules(_instrument.GetInstrument().InstrumentModules, "");
                    break;
                case "measure":
                    // With no kind given, "measure" runs the "lum" step.
                    Measure(args.Length > 1 ? args[1] : "lum");
                    break;
                case "report":
                    // A report kind that is not one of these four keys throws
                    // KeyNotFoundException; with no kind given, "general" is used.
                    var kinds = new Dictionary<string, ReportType> { { "general", ReportType.GeneralMeasurementReport }, { "factory", ReportType.FactoryCalibrationReport }, { "dynamic", ReportType.DynamicRange }, { "alpha", ReportType.AlphaScreen } };
                    Run(_mapper.ExecuteInstrumentProcedure(new GetReportsProcedure(new[] { kinds[args.Length > 1 ? args[1] : "general"] })));
                    break;
                case "filters":
                    var now = DateTime.Now;
                    // Deletes the filter at position 2 and adds one at position 4, both stamped
                    // with the same time; the lines after this print the filter list the
                    // instrument holds afterwards.
                    Run(_mapper.ExecuteInstrumentProcedure(new DefineFiltersProcedure
                    {
                        Deleted = new[] { new FilterDefinition { FilterPosition = 2, Description = "Eu665", TimeStamp = now } },
                        Added = new[] { new FilterDefinition { FilterPosition = 4, Wavelength = 520, Bandwidth = 20, Description = "Green 520", TimeStamp = now } }
                    }));
                    _instrument.Filters.ToList().ForEach(f => Console.WriteLine("filter {0}: {1} nm, bandwidth {2} nm, {3}", f.Position, f.Wavelength, f.Bandwidth, f.Name));
                    break;
                case "gas":
                    // Passing "-" or leaving an argument out sends a null target for that gas,
                    // e.g. "gas 5 -" sets only oxygen.
                    Run(_mapper.ExecuteInstrumentProcedure(new ExtraDataUpdateProcedure { GasControlOxygenLevel = Target(args, 1), GasControlCarbonDioxideLevel = Target(args, 2) }));
                    CommandType commandType;
                    string commandString;
                    // The status query has no mapper method, so it is formatted by the parser and
                    // wrapped by hand in an InstrumentCommand with a 5 second timeout.
                    InstrumentCmdParser.FormatGetGasControlStatusCommand(out commandType, out commandString);
                    var status = new InstrumentCommand(new CommandInformation { CommandType = commandType, CommandString = commandString }, () => _instrument.SendCommand(commandString), TimeSpan.FromSeconds(5));
                    // Only replies that carry data are printed; a level missing from a reply
                    // prints as "-".
                    foreach (var response in Run(new Queue<IInstrumentCommand>(new[] { status })).Where(r => r.HasData))
                    {
                        Console.WriteLine("levels: O2 {0} %, CO2 {1} %, run log \"{2}\"", response.OxygenLevel?.ToString() ?? "-", response.CarbonDioxideLevel?.ToString() ?? "-", response.RunLogData?.Message);
                    }
                    break;
                case "calibrate":
                    // Needs all three serial numbers; fewer arguments throw
                    // IndexOutOfRangeException before anything is sent.
                    Run(_mapper.ExecuteInstrumentProcedure(new LATModuleCalibrationProcedure { LATLuminoSerialNumber = args[1], LATTRFSerialNumber = args[2], LATAlphaSerialNumber = args[3] }));
                    Console.WriteLine("serial numbers: Lumino {0}, TRF {1}, Alpha {2}", _instrument.LATLuminoModuleSerialNumber, _instrument.LATTRFModuleSerialNumber, _instrument.LATAlphaModuleSerialNumber);
                    break;
                case "plate":
                    Run(_mapper.GetPlateMoveToDefault());
                    break;
                case "error":
                    var code = Convert.ToInt32(args[1]);
                    // Codes below 100 are read as errors and 100 or more as warnings, e.g. 42 is
                    // an error and 150 a warning; a non-numeric argument throws FormatException.
                    Console.WriteLine(_instrument.GetErrorMessage(code, code < 100, code >= 100));
                    break;
                default:
                    Console.WriteLine(Usage);
                    return 1;
            }
            // Reached by every job except an unknown one, which returns earlier without sending
            // goodbye.
            _mapper.Execute(_mapper.Byebye(true));
            return 0;
        }

        /// <summary>
        /// Gives null when the argument is absent or "-", otherwise the parsed integer, which may
        /// throw on non-numeric text.
        /// </summary>
        private static int? Target(string[] args, int index)
        {
            return args.Length > index && args[index] != "-" ? Convert.ToInt32(args[index]) : (int?)null;
        }

        /// <summary>
        /// Executes the queue, prints what the reader received, and clears the log so the next call
        /// starts empty; the responses are returned for the caller to inspect.
        /// </summary>
        private static IList<IResponse> Run(Queue<IInstrumentCommand> commands)
        {
            var responses = _mapper.Execute(commands);
            Console.WriteLine("sent: " + string.Join(" | ", _reader.Commands));
            _reader.Commands.Clear();
            return responses;
        }

        /// <summary>
        /// Runs a protocol around one measurement step of the given kind on a 2 x 3 plate and prints its data.
        /// </summary>
        private static void Measure(string kind)
        {
            // The plate is built from the arguments 3 and 2, with a fresh plate id for each run.
            var creator = new ExecutableStepCreator { PlateId = Guid.NewGuid(), PlateDimensions = new PlateDimensions(3, 2), PlateAcceleration = 50, DefaultSettleDelay = TimeSpan.FromMilliseconds(100) };
            // Shared by "lum-filtered" and "trf"; the TRF step turns each entry into an emission
            // filter pair with delay 400 and integration 400.
            var lumFilters = new List<LuminometricFilter> { new LuminometricFilter { FilterPosition = 1, Wavelength = 615 }, new LuminometricFilter { FilterPosition = 2, Wavelength = 665 } };
            // Values are factories, so only the chosen step is built; an unknown kind throws
            // KeyNotFoundException when the protocol is assembled.
            var steps = new Dictionary<string, Func<IProtocolStep>>
            {
                { "lum", () => new LuminometricMeasurementStep { Normal = true, LuminoModuleDynamicRange = LuminometricDynamicRangeType.Normal, UseSmallerAperture = true } },
                { "lum-filtered", () => new LuminometricMeasurementStep { LuminoModuleDynamicRange = LuminometricDynamicRangeType.Extended, Filters = lumFilters } },
                { "alpha", () => new AlphaFilterMeasurementStep { UseSmallerAperture = false, ExcitationTime = TimeSpan.FromMilliseconds(180), Delay = TimeSpan.FromMilliseconds(37), IntegrationTime = TimeSpan.FromMilliseconds(100),
                                                                  Filters = new List<LuminometricFilter> { new LuminometricFilter { FilterPosition = 3, Wavelength = 570 } } } },
                { "trf", () => new TRFFilterMeasurementStep { Filters = lumFilters.Select(f => new TRFFilterPair { EmissionFilter = new TRFFilter { FilterPosition = f.FilterPosition, Wavelength = f.Wavelength }, Delay = 400, Integration = 400 }).ToList() } },
                { "fi", () => new FluorometricMeasurementStep(StepType.FluorometricMultiWlMeasurement) { ExcitationWavelengths = { 485 }, EmissionWavelengths = { 520 } } },
                { "fi-spectrum", () => new FluorometricMeasurementStep(StepType.FluorometricSpectrumMeasurement) { ExcitationWavelengths = { 485 }, StartWavelength = 500, EndWavelength = 540, StepSize = 20 } },
                { "od", () => new WavelengthMeasurementStep(StepType.PhotometricMeasurement) { ExcitationWavelengths = { 450, 620 } } },
                { "od-spectrum", () => new WavelengthMeasurementStep(StepType.PhotometricSpectrumMeasurement) { StartWavelength = 400, EndWavelength = 500, StepSize = 50 } },
                { "microscopic", () => new WavelengthMeasurementStep(StepType.MicroscopicAbsorbanceMeasurement) { ExcitationWavelengths = { 260 } } },
                { "lum-scan", () => new WavelengthMeasurementStep(StepType.LuminometricScanningMeasurement) { StartWavelength = 400, EndWavelength = 600, StepSize = 100 } },
                { "trf-spectrum", () => new TRFMeasurementStep { ExcitationWavelengths = { 340 }, StartWavelength = 600, EndWavelength = 640, StepSize = 20 } }
            };
            // The same shake settings serve the background shake start and stop and the foreground
            // shake step.
            var shake = new ShakeStep { Amplitude = 2, FrequencyRPM = 600, OnTime = 5, OffTime = 1, Mode = 1, Duration = TimeSpan.FromSeconds(2) };
            var dispense = new DispenseStep { Dispenser = 1, Volume = 50, Speed = 3 };
            // Order matters: init, plate in, background shake on, shake, dispense, the measurement
            // with the dispense step handed to it, background shake off, user prompt, then
            // finalization. Init and finalization are told whether gas control is installed.
            var protocol = creator.CreateInitStep(3, false, true, _instrument.IsGasControlModuleInstalled).Concat(new[]
            {
                creator.CreateStep(new ProtocolStep(StepType.PlateIn), 3),
                creator.CreateBackgroundShakeStep(shake, true, 3),
                creator.CreateStep(shake, 3),
                creator.CreateStep(dispense, 3),
                creator.CreateStep(steps[kind](), 3, 0, new[] { dispense }),
                creator.CreateBackgroundShakeStep(shake, false, 3),
                creator.CreateStep(new UserInteractionStep { Message = "Check the plate" }, 3),
                creator.CreateProtocolFinalizationStep(3, true, _instrument.IsGasControlModuleInstalled)
            });
            // Each step is executed on its own rather than as one queue, so the sent commands and
            // the readings print step by step.
            foreach (var step in protocol)
            {
                var data = _mapper.Execute(step);
                Console.WriteLine("sent: " + string.Join(" | ", _reader.Commands));
                _reader.Commands.Clear();
                foreach (var d in data)
                {
                    // Row comes from WellY and column from WellX; readings made without a filter
                    // print "no filter" instead of an emission wavelength.
                    Console.WriteLine("  well row {0} column {1}: {2} (excitation {3}, emission {4}, iteration {5})", d.WellY, d.WellX, d.MeasurementValue,
                                      d.ExcitationWavelength, d.NoFilterUsed ? "no filter" : d.EmissionWavelength.ToString(), d.Iteration);
                }
            }
        }

        private static void PrintHandshake(HandshakeDoneEventArgs e)
        {
            // The firmware version is read from the instrument, not from the event; the error text
            // is appended only when the event has one.
            Console.WriteLine("handshake: {0}, startup checks {1}, compatibility {2}, firmware {3}{4}", e.Success ? "done" : "failed", e.StartupSuccess ? "passed" : "failed",
                              e.Compatibility, _instrument.CurrentFWVersion, e.HasError ? ", " + e.ErrorMessage : "");
            // A null list of startup checks prints nothing.
            foreach (var check in e.StartupChecks ?? new List<StartupCheckItem>())
            {
                Console.WriteLine("  startup check {0}: {1}", check.Description, check.Status);
            }
        }

        private static void PrintProcedure(ProcedureEventArgs e)
        {
            Console.WriteLine("{0}: {1}", e.Procedure, e.IsError ? e.ErrorMessage : "done");
            // Null report lists and null section data are treated as empty; table headers print
            // only when there is at least one.
            foreach (var section in (e.ReportDatas ?? new List<ReportData>()).SelectMany(r => r.Sections))
            {
                Console.WriteLine("[{0}] {1}", section.Header, section.SubHeader);
                (section.Data ?? new Dictionary<string, string>()).ToList().ForEach(d => Console.WriteLine("  {0}: {1}", d.Key, d.Value));
                if (section.TableHeaders.Count > 0)
                {
                    Console.WriteLine("  " + string.Join(" | ", section.TableHeaders));
                }
                section.TableDatas.Values.ToList().ForEach(t => Console.WriteLine("  {0} | {1}", t.IdString, string.Join(" | ", t.Values)));
                // X and Y values are paired by Zip, which stops at the shorter list; X {1, 2} and
                // Y {5, 6} print as "1:5 2:6".
                section.GraphDatas.ToList().ForEach(g => Console.WriteLine("  graph {0}: {1}", g.Key, string.Join(" ", g.Value.XValues.Zip(g.Value.YValues, (x, y) => x + ":" + y))));
            }
        }

        /// <summary>
        /// Recurses into sub-modules, adding two spaces of indent per level; a module's filters
        /// print two spaces deeper than the module. A null or empty serial number is left out.
        /// </summary>
        private static void PrintModules(IEnumerable<InstrumentModule> modules, string indent)
        {
            foreach (var module in modules)
            {
                Console.WriteLine("{0}{1} ({2}){3}{4}", indent, module.Name, module.InstrumentModuleType, string.IsNullOrEmpty(module.SerialNumber) ? "" : ", serial number " + module.SerialNumber,
                                  module.IsFromDetectionOnly ? ", detected only" : "");
                foreach (var filter in module.FilterContainers.SelectMany(c => c.Filters))
                {
                    Console.WriteLine("{0}  filter {1}: {2} nm, {3}", indent, filter.Position, filter.Wavelength, filter.Name);
                }
                PrintModules(module.InstrumentModules, indent + "  ");
            }
        }
    }
}
