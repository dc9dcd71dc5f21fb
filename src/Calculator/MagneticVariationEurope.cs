/*
 * Estimates magnetic variation from degree, minute and second coordinates. It uses a quadratic in
 * longitude with a single latitude-longitude cross term, rounded to one decimal place.
 */
namespace GroundSchool.Core.Calculator
{
    using System;

    public class MagneticVariationEurope : E6BCalculator
    {
        /** \brief A standard calculation for 'Magnetic variation' for Europe
         *  \param E6BConfiguration reference
         *  \return E6BConfiguration
         */ 
		public override E6BConfiguration Calculate(E6BConfiguration e6bc)   
        {
            double latitude = this.CoordinatesFromDegrees(e6bc.LatitudeDegree, e6bc.LatitudeMinute, e6bc.LatitudeSecond);
            double longitude = this.CoordinatesFromDegrees(e6bc.LongitudeDegree, e6bc.LongitudeMinute, e6bc.LongitudeSecond);

            // The two constants combine into one offset of about 2.399. Latitude enters only
            // through the cross term, so at longitude zero the result is 2.4 whatever the
            // latitude.
            result.MagneticVariation = Math.Round(
                10.4768771667158
            - 0.507385322418858  * longitude
            + 0.00753170031703826  * Math.Pow(longitude,2)
            - 0.0154348808069955  * latitude * longitude
            - 8.07756425110592, 1);

            return result;
        }
    }
}
