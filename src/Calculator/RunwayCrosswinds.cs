namespace GroundSchool.Core.Calculator
{
    using System;

    /// <summary>
    /// Heading is taken as the runway direction. Crosswind is always non-negative, so it gives no
    /// side; GroundSpeed holds WindSpeed times the cosine of the angle.
    /// </summary>
    public class RunwayCrosswinds : E6BCalculator
    {
        /** \brief A standard calculation for 'RunwayCrosswinds'
         *  \param E6BConfiguration reference
         *  \return E6BConfiguration
         */ 
		public override E6BConfiguration Calculate(E6BConfiguration e6bc)   
        {
            // gets the ingoing angle between the runway and the wind
            double windAngle = Math.Abs(e6bc.WindDirection - e6bc.Heading) * 0.0174;

            // calculates the crosswind
            double crosswind = Math.Abs(e6bc.WindSpeed * Math.Sin(windAngle));

            // rounds the crosswind
            result.Crosswind = Math.  Round(crosswind);

            // corrects calculates the groundspeed relattive to the position of the wind and runway
            result.GroundSpeed = Math.Round(e6bc.WindSpeed * Math.Cos(windAngle));

            return result;
        }
    }
}
