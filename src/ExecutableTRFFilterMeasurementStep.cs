/*
 * Turns a TRF filter measurement step into an ordered list of instrument commands, and turns the
 * instrument's measure replies back into measurement data. The constructor builds a map from
 * emission filter position to wavelength out of the domain step's filter pairs. CreateCommands
 * then emits the setup commands, optional auto-calibrate and dispenser commands, and the measure
 * command, wrapped by settle delays. HandleReplyData parses measure replies of one format and
 * looks up the emission wavelength in that map by the reported filter position. It then converts
 * well coordinates and leaves every other reply to the base class.
 */
using System;
using System.Collections.Generic;

using Brimerel.MIP.Platform.Domain;
using Brimerel.MIP.Platform.Instrument;
using Brimerel.MIP.Reader.Domain;
using Brimerel.MIP.Reader.VarioskanFlash.Instrument;

namespace Brimerel.MIP.Reader.Alpha.Instrument
{
    public class ExecutableTRFFilterMeasurementStep : ExecutableFilterMeasurementStepBase
    {
        /// <summary>
        /// Maps emission filter position to wavelength. It is filled once by SetFilters and only
        /// read by HandleReplyData.
        /// </summary>
        private readonly IDictionary<int, int>              _filters    = new Dictionary<int, int>();

        /// <summary>
        /// SetFilters runs after the base constructor has taken the parameters, so _filters is
        /// complete before any reply is handled.
        /// </summary>
        public ExecutableTRFFilterMeasurementStep( Brimerel.MIP.Reader.Domain.MeasurementParameterContainer measurementParameters )
            : base( measurementParameters )
        {
            this.SetFilters();
        }


        // --------------------------------------------------------------------
        // Properties
        // --------------------------------------------------------------------

        protected override MeasureMethod                    MeasureMethod       { get { return MeasureMethod.TRF_FilterFlash; } }
        protected override bool                             UseSmallerAperture  { get { return false; } }

        /// <summary>
        /// Yields one position per filter pair, in GetFilters order, including position 0 pairs.
        /// This keeps the list index-aligned with Timings, which walks the same pairs.
        /// </summary>
        protected IList<uint>                               FilterPositions     
        { 
            get
            {
                TRFFilterMeasurementStep domainStep = this.DomainStep as TRFFilterMeasurementStep;
                List<uint> positions = new List<uint>();
                foreach ( TRFFilterPair tpair in domainStep.GetFilters() )
                {
                    positions.Add( ( uint ) tpair.EmissionFilter.FilterPosition );
                }
                return positions;
            }    
        }
        /// <summary>
        /// Yields one (Delay, Integration) tuple per filter pair. For example, pairs with delay 100
        /// and integration 400, then delay 50 and integration 200, give [(100,400),(50,200)].
        /// </summary>
        protected IEnumerable<Tuple<uint,uint>>             Timings             
        { 
            get
            {
                TRFFilterMeasurementStep domainStep = this.DomainStep as TRFFilterMeasurementStep;
                List<Tuple<uint,uint>> times = new List<Tuple<uint,uint>>();
                foreach (TRFFilterPair tpair in domainStep.GetFilters()) {
                    times.Add( new Tuple<uint,uint>( ( uint ) tpair.Delay, ( uint ) tpair.Integration ) );
                }
                return times;
            }
        }
        protected LuminometricDynamicRangeType          DynamicRange        
        { 
            get
            {
                TRFFilterMeasurementStep domainStep = this.DomainStep as TRFFilterMeasurementStep;
                return domainStep.DynamicRange;
            }
        }


        // --------------------------
        // Create Commands
        // --------------------------
        protected override IEnumerable<ICommandInformation> CreateCommands()
        {
            // The order of commands here is the order they are sent. The measure command comes
            // last, after every setting it depends on.
            List<ICommandInformation> commands = new List<ICommandInformation>();

            this.HandleSettleDelay( commands, Phase.Before );

            // Define plate
            commands.Add( this.CreateDefinePlateCmd() );

            // Select Measure Points
            commands.AddRange( this.CreateSelectMeasurePointsCmd() );

            // SelectMeasurementMethod
            commands.Add( this.CreateSelectMeasurementMethodCmd() );

            // SetMeasurementParameters( [LoopNr][, NumFlashes] [,Settling] [,WellSwitcher] ) 
            commands.Add( this.CreateSetMeasurementParametersCmd() );

            // SetTRFTimingParameters( Delay1, Integration1 [, Delay2] [, Integration2] ...) 
            commands.Add( this.CreateSetTRFTimingsCmd() );


            // SelectWavelengths( FilterPosition1 [, FilterPosition2 ] ... )
            commands.Add( this.CreateSelectWavelengthsCmd() );

            // SaturationDynamicRange 
            commands.AddRange( ExecutableFilterMeasurementStepBase.CreateSelectDynamicRangeCmds( this.DynamicRange ) );

            // SelectAperture( [NarrowAperture] )
            commands.Add( this.CreateSelectApertureCmd() );


  	        // AutoCalibrate is switched on, with no method list, only when the kinetic loop runs
  	        // inside the instrument.
  	        if ( this.IsKineticLoopHandledInInstrument )
	        {
        		// AutoCalibrate( OnOff [, MeasureMethod [, MeasureMethod ]...] )
                commands.Add( ExecutableVarioskanFlashStepBase.CreateAutoCalibrateCmd( true, null ) );
	        }

            // Auto-prime and dispenser parameters are added only for dispense steps. They come
            // after the optical setup and before Measure.
            if ( this.IsDispenseStep )
            {
                // Dispensing related..
                commands.Add( this.CreateSetAutoPrimeCmd() );
                commands.AddRange( this.CreateSetDispenserParametersCmd() );
            }


            // Measure
            commands.Add( this.CreateMeasureCmd() );

            // The after-phase settle delay is appended behind Measure so that it follows the
            // measurement.
            this.HandleSettleDelay( commands, Phase.After );

            return commands;
        }    

        // --------------------------
        // Response Handling
        // --------------------------
        protected override bool HandleReplyData( IResponse response )
        {
            // Only Measure and AutoMeasure replies in the RlEmW format are handled here. Any other
            // reply, or another measure format, goes to the base handler.
            if ( response.CommandType == CommandType.Measure || response.CommandType == CommandType.AutoMeasure )
            {
                if ( InstrumentCmdParser.GetMeasureResponseFormat( response.ResponseString ) == InstrumentCmdParser.MEAFormats.RlEmW )
                {
                    bool saturatedFlag; 
                    double luminescValue;
                    uint timeStamp, measurement, row, column, well, repetition;
                    InstrumentCmdParser.ParseRpyMeasureWithEmissionWL( response.ResponseString, 
                                                              out saturatedFlag, 
                                                              out luminescValue, 
                                                              out timeStamp, 
                                                              out measurement,
                                                              out row, 
                                                              out column, 
                                                              out well, 
                                                              out repetition );

                    IMeasurementData meaData = new MeasurementData();

                    meaData.Saturation              = saturatedFlag;

                    // The excitation wavelength is set to the fixed value 334 for every reading of
                    // this step.
                    meaData.ExcitationWavelength    = 334;

                    // The parsed well value is used as the emission filter position key. A nonzero
                    // position that SetFilters did not record makes the dictionary indexer throw
                    // KeyNotFoundException.
                    if ( well != 0)
                    {
                        meaData.EmissionWavelength      = _filters[ ( int ) well ];
                    }
                    else
                    {
                        // No device measure with no filter, "NH" - "No Hole" 
                        // should be treated as no filter used
                        meaData.NoFilterUsed            = true;
                    }

                    meaData.MeasurementValue        = luminescValue;

                    meaData.RelativeMeasurementTime = ( int ) timeStamp;

                    meaData.PlateId                 = this.MeasurementParameters.CurrentPlateId;    
                    meaData.StepID                  = this.DomainStep.Id;

                    // Well/WellPoint information, converting from well-local into to plate coordinates
                    uint currentWellX, currentWellY;
                    int currentWellPointX, currentWellPointY;
                    // Converts the instrument's column and row into plate well and well-point
                    // coordinates.
                    this.GetWellAndWellPoint( column, row, out currentWellX, out currentWellY, out currentWellPointX, out currentWellPointY );
                    meaData.WellX = ( int ) currentWellX;
                    meaData.WellY = ( int ) currentWellY;
                    meaData.WellPointX = currentWellPointX;
                    meaData.WellPointY = currentWellPointY;

                    // Iteration
                    this.CurrentInstrumentIteration = ( int ) measurement;
                    // The instrument's measurement counter is stored on the step before
                    // GetCurrentIteration is asked for the iteration value.
                    meaData.Iteration = this.GetCurrentIteration();

                    // Attaching the data and returning true marks the reply as consumed, so the
                    // base handler is not called.
                    response.MeasurementData = meaData;
                    return true;
                }
            }
            return base.HandleReplyData( response );
        }

        protected ICommandInformation CreateSelectWavelengthsCmd()
        {
            CommandType      commandType;
            string           command;

            // The parser builds both the command type and the command string from the filter
            // position list.
            InstrumentCmdParser.ParseCmdSelectLuminoModuleFilters( this.FilterPositions,
                                                                   out commandType,
                                                                   out command );

            return new CommandInformation
            {
                CommandType      = commandType,
                CommandString    = command
            };
        }

        protected ICommandInformation CreateSetTRFTimingsCmd()
        {
            CommandType      commandType = default( CommandType );
            string           command     = default( string );
            string           errString   = default( string );

            // The timings and the single-command length limit go to the parser. When it returns
            // false, its error text is raised as an ArgumentOutOfRangeException prefixed with
            // "ERROR: ".
            if ( !InstrumentCmdParser.SetTRFTimingParameters( this.Timings,
                                                               this.SingleCmdMaxLength,
                                                               ref commandType,
                                                               ref command,
                                                               ref errString ) )
            {
                throw new ArgumentOutOfRangeException( string.Format( "ERROR: {0}", errString ) );
            }

            return new CommandInformation
            {
                CommandType      = commandType,
                CommandString    = command
            };
        }

        /// <summary>
        /// Records the wavelength for each emission filter position other than 0. A later pair with
        /// the same position overwrites the earlier entry. For example, pairs at positions 2 and 0
        /// leave only key 2. A null or empty filter collection leaves the map empty.
        /// </summary>
        private void SetFilters()
        {
            TRFFilterMeasurementStep domainStep = this.DomainStep as TRFFilterMeasurementStep;
            if ( domainStep.Filters != null && domainStep.Filters.Count > 0)
            {
                foreach ( TRFFilterPair tpair in domainStep.Filters )
                {
                    TRFFilter emFilter = tpair.EmissionFilter;
                    if ( emFilter.FilterPosition != 0 )    // 0 = no filter position for TRF - no hole cassette
                    {
                        _filters[ emFilter.FilterPosition ] = emFilter.Wavelength;
                    }
                }
            }           
        }
    }
}
