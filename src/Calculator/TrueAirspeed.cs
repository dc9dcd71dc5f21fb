namespace GroundSchool.Core.Calculator
{
    using System;

    /// <summary>
    /// Rule of thumb of 2% per 1000 units of MSLAltitude: 100 indicated at 5000 gives 110, rounded
    /// to two decimals.
    /// </summary>
    public class TrueAirspeed : E6BCalculator
    {
        /** \brief A standard calculation for 'TrueAirspeed'
         *  \param E6BConfiguration e6bc reference
         *  \return E6BConfiguration
         */
		public override E6BConfiguration Calculate(E6BConfiguration e6bc)   
        {  
            // For every 1000' of altitude - add 2% to the IAS
            result.Airspeed  = Math.Round(e6bc.IndicatedAirspeed * (1 + (e6bc.MSLAltitude  / 1000) * 0.02), 2); 
            return result;
        }
    }
}
