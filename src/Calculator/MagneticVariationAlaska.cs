/*
 * Estimates magnetic variation from latitude and longitude given in degrees, minutes and seconds.
 * Both angles are first reduced to decimal degrees by CoordinatesFromDegrees. A cubic polynomial
 * in both coordinates, with cross terms, is then evaluated and rounded to one decimal place in the
 * calculator's own result.
 */
namespace GroundSchool.Core.Calculator
{
    using System;

    public class MagneticVariationAlaska : E6BCalculator
    {
        /** \brief A standard calculation for 'Magnetic variation' for Alaska
         *  \param E6BConfiguration reference
         *  \return E6BConfiguration
         */ 
		public override E6BConfiguration Calculate(E6BConfiguration e6bc)  
        {
            // Minutes and seconds are added as fractions: 61°30'36" gives 61 + 0.5 + 0.01 = 61.51.
            double latitude = this.CoordinatesFromDegrees(e6bc.LatitudeDegree, e6bc.LatitudeMinute, e6bc.LatitudeSecond);
            double longitude = this.CoordinatesFromDegrees(e6bc.LongitudeDegree, e6bc.LongitudeMinute, e6bc.LongitudeSecond);
    
        // Odd powers of longitude appear, so the sign of the longitude passed in changes the
        // result. Math.Round with 1 keeps one decimal, for example 18.46 becomes 18.5.
        result.MagneticVariation =  Math.Round(618.854
        + 2.76049     * latitude                                
        + 0.556206    * Math.Pow(latitude,2)                    
        - 0.00251582  * Math.Pow(latitude,3)                    
        - 12.7974     * longitude                               
        + 0.408161    * latitude * longitude                    
        + 0.000434097 * Math.Pow(latitude,2) * longitude        
        - 0.00602173  * Math.Pow(longitude,2)                   
        - 0.00144712  * latitude * Math.Pow(longitude, 2)       
        + 0.000222521 * Math.Pow(longitude, 3),1);

        return result;
        }
    }
}
