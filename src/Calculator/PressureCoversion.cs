/*
 * Converts a pressure between millibars and inches of mercury, with the direction chosen by
 * IsMillibars, and rounds to two decimals.
 */
namespace GroundSchool.Core.Calculator
{
    using System;

    public class PressureCoversion : E6BCalculator
    {
        /** \brief A standard calculation for pressure  
         *  \param E6BConfiguration reference
         *  \return E6BConfiguration
         */ 
		public override E6BConfiguration Calculate(E6BConfiguration e6bc)  
        { 
            if(e6bc.IsMillibars)
            {
                // For example, 1013.25 mb × 0.02953 = 29.9213, which rounds to 29.92 inHg.
                result.Pressure = Math.Round(e6bc.Pressure * 0.02953, 2);
            }
            else
            {
                // For example, 29.92 inHg × 33.8639 = 1013.2079, which rounds to 1013.21 mb.
                result.Pressure = Math.Round(e6bc.Pressure * 33.8639, 2);
            }

            return result;
        }
    }
}
