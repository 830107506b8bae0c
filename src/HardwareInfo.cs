/*
 * Holds what an instrument reports as installed: the supported measure methods, the gas control
 * module and two dispensers. Values are set once in the constructor.
 */
using System.Collections.Generic;

namespace Brimerel.MIP.Reader.Alpha.Instrument
{
    public class HardwareInfo
    {
        private List<Brimerel.MIP.Platform.Domain.MeasureMethod> _measurementMethods;

        public HardwareInfo( IEnumerable<Brimerel.MIP.Platform.Domain.MeasureMethod> methods, bool isGasControlModulePresent, bool dispenser1Present, bool dispenser2Present )
        {
            // Copies the given methods into a new list. A null sequence throws
            // ArgumentNullException.
            _measurementMethods = new List<Brimerel.MIP.Platform.Domain.MeasureMethod>( methods );
            GasControlModulePresent = isGasControlModulePresent;
            Dispenser1Present = dispenser1Present;
            Dispenser2Present = dispenser2Present;
        }

        /// <summary>
        /// Exposes the internal list typed only as an enumerable.
        /// </summary>
        public IEnumerable<Brimerel.MIP.Platform.Domain.MeasureMethod> MeasurementMethods { get { return _measurementMethods; } }
        public bool GasControlModulePresent { get; private set; }
        public bool Dispenser1Present { get; private set; }
        public bool Dispenser2Present { get; private set; }
    }
}
