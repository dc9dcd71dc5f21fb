/*
 * Estimates magnetic variation for a position given in degrees, minutes and seconds. Latitude and
 * longitude become decimal degrees, then a full cubic polynomial in both, with cross terms up to
 * third order, is evaluated. The result is rounded to one decimal into the calculator's result.
 */
namespace GroundSchool.Core.Calculator
{
    using System;

    public class MagneticVariationUSA : E6BCalculator
    {
        /** \brief A standard calculation for 'Magnetic variation' for USA
         *  \param E6BConfiguration reference
         *  \return E6BConfiguration
         */ 
		public override E6BConfiguration Calculate(E6BConfiguration e6bc)    
        {
            // Conversion is degrees + minutes/60 + seconds/3600, so 40°15'0" becomes 40.25.
            double latitude = this.CoordinatesFromDegrees(e6bc.LatitudeDegree, e6bc.LatitudeMinute, e6bc.LatitudeSecond);
            double longitude = this.CoordinatesFromDegrees(e6bc.LongitudeDegree, e6bc.LongitudeMinute, e6bc.LongitudeSecond);

            // The terms are laid out as in the Alaska fit, but with different coefficients. Odd
            // powers of longitude make the result depend on its sign, so longitude must be passed
            // with the sign these coefficients assume.
            result.MagneticVariation =     Math.Round(-65.6811      
            + 0.99     * latitude                                
            + 0.0128899   * Math.Pow(latitude,2)                      
            - 0.0000905928 * Math.Pow(latitude,3)                    
            + 2.87622      * longitude                               
            - 0.0116268   * latitude * longitude                    
            - 0.00000603925 * Math.Pow(latitude,2) * longitude    
            - 0.0389806   * Math.Pow(longitude,2)                   
            - 0.0000403488  * latitude * Math.Pow(longitude, 2)    
            + 0.000168556 * Math.Pow(longitude, 3), 1);

            return result;
        }
    }
}
