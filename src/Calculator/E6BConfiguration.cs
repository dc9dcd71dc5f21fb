/*
 * Holds every input and output value used by the calculators as plain public fields, plus unit
 * flags that tell a calculator whether to convert a value before using it. A caller fills one
 * instance and passes it to Calculate. Each calculator builds its own instance in its constructor,
 * writes only the fields its formula produces, and returns that instance.
 */
namespace GroundSchool.Core.Calculator
{
    public class E6BConfiguration    
    {
        public double GroundSpeed;				/**< inputs and/or outputs */
        public double Airspeed;
        public double IndicatedAirspeed;
        public double Course;
        public double Heading;
        public double WindSpeed;
        public double WindDirection;
        public double WindCorrection;

        public double LatitudeDegree;
        public double LatitudeMinute;
        public double LatitudeSecond;
        public double LongitudeDegree;
        public double LongitudeMinute;
        public double LongitudeSecond;
        public double MagneticVariation;

        public double PressureAltitude;
        public double Temperature;
        public double DewpointTemperature;
        public double DensityAltitude;
        public double WindChill;
        public double RelativeHumidity;
        public double Dewpoint;
        public double HeatIndex;
        public double Pressure;
        public double Crosswind;
        public double MSLAltitude;

        /// <summary>
        /// When this is false, temperatures are read as Fahrenheit. DensityAltitude, Dewpoint and
        /// RelativeHumidity then convert to Celsius, while HeatIndex and WindChill convert to
        /// Fahrenheit only when it is true.
        /// </summary>
        public bool IsCelsius; /**< Defines if current temperature is in Celcius */
        public bool IsDewpointCelsius;
        /// <summary>
        /// Read by WindChill, which converts WindSpeed from knots to mph when this is true.
        /// </summary>
        public bool IsKnots;
        public bool IsMillibars;

        /// <summary>
        /// Delegates to Reset so that construction and reuse share one set of defaults.
        /// </summary>
        public E6BConfiguration() /**< Constructor. Initialize instance varibales */
        {
            Reset();
        }

        /// <summary>
        /// All numeric fields go back to zero. IsMillibars is the only flag that comes back true.
        /// </summary>
        public void Reset() /**< Reset the instance variables to default (empty) states. */
        {
            GroundSpeed = 0;
            Airspeed = 0;
            IndicatedAirspeed = 0;
            Course = 0;
            Heading = 0;
            WindSpeed = 0;
            WindDirection = 0;
            WindCorrection = 0;

            LatitudeDegree = 0;
            LatitudeMinute = 0;
            LatitudeSecond = 0;
            LongitudeDegree = 0;
            LongitudeMinute = 0;
            LongitudeSecond = 0;
            MagneticVariation = 0;

            PressureAltitude = 0;
            Temperature = 0;
            DewpointTemperature = 0;
            DensityAltitude = 0;
            WindChill = 0;
            RelativeHumidity = 0;
            Dewpoint = 0;
            HeatIndex = 0;
            Pressure = 0;
            Crosswind = 0;
            MSLAltitude = 0;

            IsCelsius = false;
            IsDewpointCelsius = false;
            IsKnots = false;
            // With this default, PressureCoversion reads Pressure as millibars and multiplies by
            // 0.02953.
            IsMillibars = true;
        }
    }
}
