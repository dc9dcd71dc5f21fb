namespace GroundSchool.Core.Calculator
{
    using System;

    /// <summary>
    /// Overwrites the knots value in WindSpeed with mph, to two decimals: 10 gives 11.51.
    /// </summary>
    public class KnotsToMPH : E6BCalculator
    {
        /** \brief A standard calculation for speeds
         *  \param E6BConfiguration reference
         *  \return E6BConfiguration
         */
		public override E6BConfiguration Calculate(E6BConfiguration e6bc)  
        {
            // Calculate Miles per Hour (MPH)
            result.WindSpeed = Math.Round(this.KnotsToMPH(e6bc.WindSpeed), 2);
            return result;
        }
    }
}
