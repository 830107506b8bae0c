// A stand-in for the reader device: it answers the wire protocol from its settings file and the state its commands set.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.Reader.Alpha.Instrument;

namespace Brimerel.MIP.Reader.Alpha.Stubs
{
    /// <summary>
    /// Stand-in for the reader device. Each command line is answered with the mnemonic alone, its data lines and
    /// "&lt;MNEMONIC&gt; END &lt;status&gt;", from the settings file and the state that the commands set.
    /// </summary>
    public class SimulatedReader : IInstrumentCommunication
    {
        #region [Parameter]

        private const UInt32 UnknownCommandStatus = 1;

        private readonly Dictionary<String, List<String>> settings = new Dictionary<String, List<String>>();
        private readonly Queue<String> replies = new Queue<String>();
        private readonly SortedDictionary<UInt32, String> filters = new SortedDictionary<UInt32, String>();
        private readonly Dictionary<String, String> userParameters = new Dictionary<String, String>();
        private readonly Dictionary<String, String[]> arguments = new Dictionary<String, String[]>();
        private readonly List<Double[]> plate = new List<Double[]>();
        private readonly List<UInt32[]> points = new List<UInt32[]>();
        private IList<UInt32> slots = new List<UInt32> { 0 };

        #endregion [Parameter]

        /// <summary>
        /// Initializes a new instance of the <see cref="SimulatedReader"/> class.
        /// </summary>
        /// <param name="settingsPath">Settings file: "key = value" lines, '#' starts a comment, a repeated key adds a value.</param>
        /// <param name="platePath">Plate file: one line of numbers per row; a measured well answers with its number.</param>
        public SimulatedReader(String settingsPath, String platePath = null)
        {
            if (platePath != null)
            {
                plate.AddRange(File.ReadAllLines(platePath).Where(line => line.Trim().Length > 0 && !line.StartsWith("#"))
                                   .Select(line => line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries).Select(InstrumentCmdParser.StringToFloat).Select(Convert.ToDouble).ToArray()));
            }
            foreach (var line in File.ReadAllLines(settingsPath))
            {
                var text = line.Split('#')[0];
                var separator = text.IndexOf('=');
                if (separator > 0)
                {
                    var key = text.Substring(0, separator).Trim();
                    if (!settings.ContainsKey(key))
                    {
                        settings[key] = new List<String>();
                    }
                    settings[key].Add(text.Substring(separator + 1).Trim());
                }
            }
            foreach (var filter in Values("report." + (int)Reports.LATModuleUserFilter))
            {
                filters[Convert.ToUInt32(filter.Split(' ')[0])] = filter;
            }
            foreach (var key in settings.Keys.Where(key => key.StartsWith("param.")))
            {
                userParameters[key.Substring("param.".Length)] = Value(key);
            }
        }

        #region [State]

        /// <summary>
        /// Gets or sets whether the reader answers; when <c>false</c> commands are taken but no line comes back.
        /// </summary>
        public Boolean Answering { get; set; } = true;

        /// <summary>
        /// Gets the command lines received, in order.
        /// </summary>
        public IList<String> Commands { get; } = new List<String>();

        /// <summary>
        /// Gets the clock time last set.
        /// </summary>
        public DateTime? Clock { get; private set; }

        /// <summary>
        /// Gets the monitored incubator temperature, or <c>null</c> when temperature monitoring is stopped.
        /// </summary>
        public Single? Temperature { get; private set; }

        /// <summary>
        /// Gets whether status reporting is on.
        /// </summary>
        public Boolean StatusReporting { get; private set; }

        /// <summary>
        /// Gets the oxygen target in tenths of a percent; 0 when not controlled.
        /// </summary>
        public UInt32 TargetOxygen { get; private set; }

        /// <summary>
        /// Gets the carbon dioxide target in tenths of a percent; 0 when not controlled.
        /// </summary>
        public UInt32 TargetCarbonDioxide { get; private set; }

        /// <summary>
        /// Gets the gas report interval in 10 ms last sent.
        /// </summary>
        public UInt32? GasReportInterval { get; private set; }

        /// <summary>
        /// Gets whether the plate is in.
        /// </summary>
        public Boolean PlateIn { get; private set; }

        #endregion [State]

        #region [IInstrumentCommunication]

        /// <summary>
        /// Takes one command line and queues its reply lines.
        /// </summary>
        /// <param name="command">Command line.</param>
        public void SendCommand(String command)
        {
            Commands.Add(command);
            if (!Answering)
            {
                return;
            }
            var tokens = command.Trim().Split(' ');
            var mnemonic = tokens[0];
            CommandType commandType;
            try
            {
                commandType = InstrumentCmdParser.StringToCommandType(mnemonic);
            }
            catch (ArgumentException)
            {
                replies.Enqueue(mnemonic + " END " + UnknownCommandStatus);
                return;
            }
            replies.Enqueue(mnemonic);
            var status = Value("error." + mnemonic);
            if (status == null)
            {
                var data = new List<String>();
                Execute(commandType, tokens.Skip(1).ToArray(), data);
                data.ForEach(replies.Enqueue);
            }
            replies.Enqueue(mnemonic + " END " + (status ?? "0"));
        }

        /// <summary>
        /// Reads the next queued reply line.
        /// </summary>
        /// <param name="timeout">Not waited for: the lines of a command are queued when it is sent.</param>
        /// <returns>The line, or <c>null</c> when none is queued.</returns>
        public String ReadLine(TimeSpan timeout)
        {
            return replies.Count > 0 ? replies.Dequeue() : null;
        }

        #endregion [IInstrumentCommunication]

        #region [Commands]

        /// <summary>
        /// Carries out a command: keeps the state it sets and adds its data lines. Every command keeps its last
        /// arguments by mnemonic ("SET" by its sub-command too) for the commands that use them later.
        /// </summary>
        private void Execute(CommandType commandType, String[] args, List<String> data)
        {
            var mnemonic = InstrumentCmdParser.CommandTypeToString(commandType);
            arguments[commandType == CommandType.ExtendedDynamicRange ? mnemonic + " " + args[0] : mnemonic] = args;
            switch (commandType)
            {
                case CommandType.Version:
                    data.Add(Line(commandType, Value("firmware"), Value("serialNumber"), Value("plateTrayCode")));
                    break;
                case CommandType.SetDateTime:
                    Clock = InstrumentCmdParser.FromInstrumentDateTime(args[0] + " " + args[1]);
                    break;
                case CommandType.StatusReporting:
                    StatusReporting = args[0] == "1";
                    break;
                case CommandType.UserDefinedParameter:
                    var report = (Reports)Convert.ToInt32(args[0]);
                    // The lumino report answers with the LumiSens dynamic range voltage lines.
                    if (report == Reports.LuminoReport)
                    {
                        report = Reports.DynRangeVoltagesLumiSens;
                    }
                    var lines = report == Reports.LATModuleUserFilter ? filters.Values : Values("report." + (int)report);
                    data.AddRange(lines.Select(line => Line(CommandType.Report, (int)report, line)));
                    break;
                case CommandType.GetUserDefinedParameters:
                    data.AddRange(args.Where(userParameters.ContainsKey).Select(name => Line(commandType, name, userParameters[name])));
                    break;
                case CommandType.SaveUserDefinedParameter:
                    userParameters[args[0]] = args[1];
                    break;
                case CommandType.LATModuleParameterConfigUser:
                    // Wavelength, bandwidth and technology 0 delete the filter at the position.
                    if (args[1] == "0" && args[2] == "0" && args[6] == "0")
                    {
                        filters.Remove(Convert.ToUInt32(args[0]));
                    }
                    else
                    {
                        filters[Convert.ToUInt32(args[0])] = String.Join(" ", args);
                    }
                    break;
                case CommandType.GasControl:
                    if (args.Length == 0)
                    {
                        // A gas under control reads its target; any other reads the level of the settings.
                        var levels = (Value("gas") ?? "- -").Split(' ');
                        data.Add(Line(commandType, TargetOxygen > 0 ? TargetOxygen.ToString() : levels[0],
                                      TargetCarbonDioxide > 0 ? TargetCarbonDioxide.ToString() : levels[1]));
                        break;
                    }
                    TargetOxygen = Convert.ToUInt32(args[0]);
                    TargetCarbonDioxide = Convert.ToUInt32(args[1]);
                    GasReportInterval = args.Length > 2 ? Convert.ToUInt32(args[2]) : GasReportInterval;
                    break;
                case CommandType.SetTemperature:
                    Temperature = InstrumentCmdParser.StringToFloat(args[0]);
                    break;
                case CommandType.StopTemperatureMonitoring:
                    Temperature = null;
                    break;
                case CommandType.PlateIn:
                case CommandType.PlateOut:
                    PlateIn = commandType == CommandType.PlateIn;
                    break;
                case CommandType.DefinePlate:
                    points.Clear();
                    break;
                case CommandType.MeasurePoints:
                    for (var i = 0; i + 1 < args.Length; i += 2)
                    {
                        points.Add(new[] { Convert.ToUInt32(args[i]), Convert.ToUInt32(args[i + 1]) });
                    }
                    break;
                case CommandType.LuminoModuleFilters:
                    slots = args.Select(arg => Convert.ToUInt32(arg)).ToList();
                    break;
                case CommandType.Wavelengths:
                    slots = Slots(args.Length / 2);
                    break;
                case CommandType.Spectrum:
                    slots = Slots((Convert.ToInt32(args[1]) - Convert.ToInt32(args[0])) / Convert.ToInt32(args[2]) + 1);
                    break;
                case CommandType.Measure:
                    Measure(data);
                    break;
            }
        }

        /// <summary>
        /// Answers a measure with one line per kinetic loop, measure point and slot, in the format that the step of the
        /// selected method reads: the value is the number of the point's well in the plate file (0 outside it).
        /// </summary>
        private void Measure(List<String> data)
        {
            String[] method, parameters;
            var isTrfFilter = arguments.TryGetValue("MME", out method) && Convert.ToInt32(method[0]) == (int)MeasureMethod.TRF_FilterFlash;
            var loops = arguments.TryGetValue("MPA", out parameters) ? Convert.ToUInt32(parameters[2]) : 1;
            var time = 0;
            for (UInt32 iteration = 0; iteration < loops; iteration++)
            {
                foreach (var point in points)
                {
                    foreach (var slot in slots)
                    {
                        var row = point[1] <= plate.Count ? plate[(int)point[1] - 1] : new Double[0];
                        var value = point[0] <= row.Length ? row[point[0] - 1] : 0;
                        time += 100;
                        data.Add(isTrfFilter ? Line(CommandType.Measure, 0, value, time, iteration, point[1], point[0], slot, 0)
                                             : Line(CommandType.Measure, 0, value, time, point[1], point[0], iteration, slot));
                    }
                }
            }
        }

        #endregion [Commands]

        #region [Helpers]

        private IEnumerable<String> Values(String key)
        {
            List<String> values;
            return settings.TryGetValue(key, out values) ? values : Enumerable.Empty<String>();
        }

        private String Value(String key)
        {
            return Values(key).FirstOrDefault();
        }

        private static IList<UInt32> Slots(Int32 count)
        {
            return count > 0 ? Enumerable.Range(1, count).Select(slot => (UInt32)slot).ToList() : new List<UInt32> { 0 };
        }

        private static String Line(CommandType commandType, params Object[] fields)
        {
            return InstrumentCmdParser.CommandTypeToString(commandType) + " " + InstrumentCmdParser.FormatList(fields, " ");
        }

        #endregion [Helpers]
    }
}
