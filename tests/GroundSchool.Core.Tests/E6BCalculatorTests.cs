/*
 * Checks each E6B calculator class by filling an E6BConfiguration with inputs, calling Calculate
 * and reading one output property. Many tests give the same case in both temperature scales or
 * both speed units, so the two forms must produce the same answer, or a predictably different one.
 */
using GroundSchool.Core.Calculator;
using Xunit;

namespace GroundSchool.Core.Tests
{
    public class E6BCalculatorTests
    {
        [Fact]
        public void TemperatureConversions()
        {
            // 100°C × 9/5 + 32 = 212°F, and the reverse turns 212 back into 100.
            Assert.Equal(212, new CelsiusToFahrenheit().Calculate(new E6BConfiguration { Temperature = 100 }).Temperature);
            Assert.Equal(100, new FahrenheitToCelsius().Calculate(new E6BConfiguration { Temperature = 212 }).Temperature);
        }

        [Fact]
        public void SpeedConversions()
        {
            // 100 knots is 115.08 mph, and 100 mph is 86.9 knots after rounding.
            Assert.Equal(115.08, new KnotsToMPH().Calculate(new E6BConfiguration { WindSpeed = 100 }).WindSpeed);
            Assert.Equal(86.9, new MPHToKnots().Calculate(new E6BConfiguration { WindSpeed = 100 }).WindSpeed);
        }

        [Fact]
        public void PressureConversionBothWays()
        {
            // 1013.25 millibars gives 29.92, but 29.92 converted back gives 1013.21, so the round
            // trip does not return the start value.
            Assert.Equal(29.92, new PressureCoversion().Calculate(new E6BConfiguration { Pressure = 1013.25, IsMillibars = true }).Pressure);
            Assert.Equal(1013.21, new PressureCoversion().Calculate(new E6BConfiguration { Pressure = 29.92, IsMillibars = false }).Pressure);
        }

        [Fact]
        public void RelativeHumidityInCelsiusAndFahrenheit()
        {
            // 68°F and 50°F are 20°C and 10°C, so both forms expect the same 53.
            Assert.Equal(53, new RelativeHumidity().Calculate(new E6BConfiguration { Temperature = 20, DewpointTemperature = 10, IsCelsius = true, IsDewpointCelsius = true }).RelativeHumidity);
            Assert.Equal(53, new RelativeHumidity().Calculate(new E6BConfiguration { Temperature = 68, DewpointTemperature = 50 }).RelativeHumidity);
        }

        [Fact]
        public void DewpointIsTheMagnusDewpoint()
        {
            Assert.Equal(9, new Dewpoint().Calculate(new E6BConfiguration { Temperature = 20, RelativeHumidity = 50, IsCelsius = true }).Dewpoint);
            // 68°F is 20°C, and both cases expect 9, so the dewpoint is given in Celsius whatever
            // the input scale.
            Assert.Equal(9, new Dewpoint().Calculate(new E6BConfiguration { Temperature = 68, RelativeHumidity = 50, IsCelsius = false }).Dewpoint);
        }

        [Fact]
        public void DensityAltitude()
        {
            // 86°F is 30°C, so both forms expect the same 7801.
            Assert.Equal(7801, new DensityAltitude().Calculate(new E6BConfiguration { PressureAltitude = 5000, Temperature = 30, IsCelsius = true }).DensityAltitude);
            Assert.Equal(7801, new DensityAltitude().Calculate(new E6BConfiguration { PressureAltitude = 5000, Temperature = 86 }).DensityAltitude);
        }

        [Fact]
        public void HeatIndex()
        {
            Assert.Equal(95, new HeatIndex().Calculate(new E6BConfiguration { Temperature = 90, RelativeHumidity = 50 }).HeatIndex);
            // 30°C is 86°F, and 91 is the Fahrenheit heat index at 86°F and 60 percent, so a
            // Celsius input is converted and the answer stays in Fahrenheit.
            Assert.Equal(91, new HeatIndex().Calculate(new E6BConfiguration { Temperature = 30, RelativeHumidity = 60, IsCelsius = true }).HeatIndex);
        }

        [Fact]
        public void WindChillInMphAndKnots()
        {
            Assert.Equal(-10, new WindChill().Calculate(new E6BConfiguration { Temperature = 20, WindSpeed = 20 }).WindChill);
            // 20 knots is about 23 mph, so the IsKnots flag makes the same number a stronger wind
            // and a colder -13.
            Assert.Equal(-13, new WindChill().Calculate(new E6BConfiguration { Temperature = 20, WindSpeed = 20, IsKnots = true }).WindChill);
        }

        [Fact]
        public void TrueAirspeed()
        {
            // The expected 110 is ten percent above the indicated 100.
            Assert.Equal(110, new TrueAirspeed().Calculate(new E6BConfiguration { IndicatedAirspeed = 100, MSLAltitude = 5000 }).Airspeed);
        }

        [Fact]
        public void RunwayCrosswind()
        {
            // The wind is 30° off the heading: 20 × sin 30° = 10 is the crosswind, and 20 × cos
            // 30° ≈ 17.3 gives the 17 read from GroundSpeed.
            var result = new RunwayCrosswinds().Calculate(new E6BConfiguration { Heading = 360, WindDirection = 330, WindSpeed = 20 });
            Assert.Equal(10, result.Crosswind);
            Assert.Equal(17, result.GroundSpeed);
        }

        [Fact]
        public void WindSpeedAndDirectionFromCourseAndHeading()
        {
            // The ground vector, 110 toward 90, minus the air vector, 120 toward 100, leaves about
            // 22.4 blowing toward about 339, that is, from about 159.
            var input = new E6BConfiguration { Course = 90, Heading = 100, Airspeed = 120, GroundSpeed = 110 };
            Assert.Equal(22, new WindSpeed().Calculate(input).WindSpeed);
            Assert.Equal(159, new WindDirection().Calculate(input).WindDirection);
        }

        [Fact]
        public void CourseWindCorrectionWrapsBelowZero()
        {
            // Air 100 toward 5 plus a wind of 30 from 90 gives a track of about -12.1°, wrapped to
            // 348, at about 101.9. The correction is course minus heading: -12.1 - 5 ≈ -17.
            var result = new CourseWindCorrection().Calculate(new E6BConfiguration { Heading = 5, Airspeed = 100, WindDirection = 90, WindSpeed = 30 });
            Assert.Equal(348, result.Course);
            Assert.Equal(102, result.GroundSpeed);
            Assert.Equal(-17, result.WindCorrection);
        }

        [Fact]
        public void HeadingWindCorrection()
        {
            // A wind of 20 from 270 across course 360 gives sin(correction) = -20/100, about
            // -11.5°. So the heading is 348, the ground speed is 100 × cos 11.5° ≈ 98 and the
            // correction is -12.
            var result = new HeadingWindCorrection().Calculate(new E6BConfiguration { Course = 360, Airspeed = 100, WindDirection = 270, WindSpeed = 20 });
            Assert.Equal(348, result.Heading);
            Assert.Equal(98, result.GroundSpeed);
            Assert.Equal(-12, result.WindCorrection);

            // a crosswind stronger than the airspeed leaves no heading to hold
            result = new HeadingWindCorrection().Calculate(new E6BConfiguration { Course = 360, Airspeed = 100, WindDirection = 270, WindSpeed = 120 });
            Assert.Equal("0 0 0", $"{result.Heading} {result.GroundSpeed} {result.WindCorrection}");
        }

        [Fact]
        public void MagneticVariationUSA()
        {
            Assert.Equal(-8.5, new MagneticVariationUSA().Calculate(new E6BConfiguration { LatitudeDegree = 40, LatitudeMinute = 30, LongitudeDegree = 100 }).MagneticVariation);
        }

        [Fact]
        public void MagneticVariationEurope()
        {
            Assert.Equal(2.4, new MagneticVariationEurope().Calculate(new E6BConfiguration { LatitudeDegree = 51, LatitudeMinute = 30 }).MagneticVariation);
        }
    }
}
