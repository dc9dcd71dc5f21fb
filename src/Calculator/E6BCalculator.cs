namespace GroundSchool.Core.Calculator
{
    using System;

    /// <summary>
    /// Base for every calculator. Calculate reads its inputs from the configuration passed in,
    /// writes outputs into this instance's own result and returns that object. Repeated calls on
    /// one instance hand back the same object, so an earlier return sees later writes.
    /// </summary>
    public abstract class E6BCalculator  
    {
        #region Declaration

        public enum CelsiusToFahrenheitInput
        {
            Temperature
        }

        public enum CourseWindCorrectionInput
        {
            WindSpeed, WindDirection, TrueAirspeed, Heading
        }

        public enum DensityAltitudeInput
        {
            PressureAltitude, ActualTemperature
        }

        public enum DewpointInput
        {
            Temperature, RelativeHumidity
        }

        public enum FahrenheitToCelsiusInput
        {
            Temperature
        }

        public enum HeadingWindCorrectionInput
        {
            WindSpeed, WindDirection, TrueAirspeed, Course
        }

        public enum HeatIndexInput
        {
            Temperature, RelativeHumidity
        }

        public enum KnotsToMPHInput
        {
            Speed
        }

        public enum MPHToKnotsInput
        {
            Speed
        }

        public enum MagneticVariationAlaskaInput
        {
            LatitudeDegree, LatitudeMinute, LatitudeSecond,
            LongitudeDegree, LongitudeMinute, LongitudeSecond
        }

        public enum MagneticVariationEuropeInput
        {
            LatitudeDegree, LatitudeMinute, LatitudeSecond,
            LongitudeDegree, LongitudeMinute, LongitudeSecond
        }

        public enum MagneticVariationUSAInput
        {
            LatitudeDegree, LatitudeMinute, LatitudeSecond,
            LongitudeDegree, LongitudeMinute, LongitudeSecond
        }

        public enum PressureConversionInput
        {
            Pressure
        }

        public enum RelativeHumidityInput
        {
            Temperature, Dewpoint
        }

        public enum RunwayCrosswindsInput
        {
            Heading, WindDirection, WindSpeed
        }

        public enum TrueAirspeedInput
        {
            IndicatedAirspeed, Altitude
        }

        /// <summary>
        /// One member per calculation. The nested *Input enums name the inputs each calculation
        /// reads.
        /// </summary>
        public enum Variant
        {
            WindSpeed, WindDirection, Heading, Course, MagneticUSA,
            MagneticEurope, MagneticAlaska, DensityAltitude, WindChill,
            Dewpoint, HeatIndex, CelsiusToFahrenheit, FahrenheitToCelsius,
            PressureCoversion, RelativeHumidity, KnotsToMPH, MPHToKnots,
            RunwayCrosswinds, TrueAirspeed
        }

        public enum WindChillInput
        {
            Temperature, WindSpeed
        }

        public enum WindDirectionInput
        {
            GroundSpeed, TrueAirspeed, Course, Heading
        }

        public enum WindSpeedInput
        {
            GroundSpeed, TrueAirspeed, Course, Heading
        }
        #endregion

        protected E6BConfiguration result; /**< E6BConfiguration contains inputs, outputs and more */

        /** \brief Initialize the the instance variables
        */
        public E6BCalculator()  
        {
            // Created once per instance and not replaced by any shown method, so outputs of
            // successive Calculate calls accumulate in it.
            result = new E6BConfiguration();
        }
    
		public abstract E6BConfiguration Calculate(E6BConfiguration e6bc);

        /** \brief Convert given angle value from degre state to radians
         *  \param double angle
         *  \return double
         */
        protected double ConvertToRadians(double angle) { 
			// 0.017453292519943295 is π/180, so 180 degrees gives π.
			return 0.017453292519943295 * angle;
		}

        /** \brief Convert the temperature value from one temperature state to another
         *  \param double temperature in Fahrenheit degres
         *  \return double
         */
        public double FahrenheitToCelsius(double temperature) {
			// 0.5555555555555556 is 5/9, so 212 °F gives 100 °C and 32 °F gives 0.
			return 0.5555555555555556 * (temperature - 32);
		}

        /** \brief Convert the temperature value from one temperature state to another
         *  \param double temperature in Celsius degres
         *  \return double
         */
        public double CelsiusToFahrenheit(double temperature) {
			// Inverse of FahrenheitToCelsius: 100 °C gives 212 °F.
			return (temperature * 9) / 5 + 32;
		}

        /** \brief Convert the speed value from one speed state to another
         *  \param double speed in MPH
         *  \brief double
         */
		protected double MPHToKnots(double speed)  
        { 
			// 100 mph gives 86.897624 knots.
			return speed * 0.86897624;
		}

        /** \brief Convert the speed value from one speed state to another
         *  \param double speed in Knots
         *  \brief double
         */
		protected double KnotsToMPH(double speed) {
			// 100 knots gives 115.077945 mph. The two factors multiply to about 0.999999996, so a
			// round trip drifts slightly.
			return speed * 1.15077945;
		}
    
        /** \brief Convert the angle value from Degree state to another
         *  \param double degree
         *  \param double minute
         *  \param double second
         *  \return double
         */
		protected double CoordinatesFromDegrees(double degrees, double minutes, double seconds) 
        {
			// All three parts are added with the same sign, so a negative value needs negative
			// minutes and seconds too: (-45, 30, 0) gives -44.5. (45, 30, 36) gives 45.51.
			return degrees + (minutes/60) + (seconds/3600);
		}
	}
}
