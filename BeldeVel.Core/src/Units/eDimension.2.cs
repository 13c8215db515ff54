/*
 * Physical dimensions a quantity can have, with explicit numeric values that do not follow
 * declaration order.
 */
namespace BeldeVel.Core.Units
{
    public enum eDimension 
    {
        /// <summary>
        /// Values are set explicitly, so reordering members keeps each value, while changing a
        /// number changes which member that integer maps to.
        /// </summary>
        Acceleration = 1,
        Angle = 2,
        Density = 16,
        Duration = 11,
        ElectricCurrent = 18,
        ElectricPotential = 13,
        Energy = 19,
        Force = 3,
        ForcePerLength = 4,
        Length = 5,
        Mass = 6,
        MassFlow = 20,
        Power = 21,
        Pressure = 7,
        Ratio = 12,
        RotationalSpeed = 15,
        RotationalStiffness = 22,
        Speed = 8,
        Temperature = 9,
        Torque = 10,
        /// <summary>
        /// Zero, so an unassigned eDimension field defaults to Unitless.
        /// </summary>
        Unitless = 0,
        Volume = 14,
        VolumeFlow = 23,
        VolumePerLength = 24,
        Frequency = 25,
        ElectricCharge = 26,
        TemperatureDelta = 27,
        ElectricResistance = 28,
        RotationalAcceleration = 29,
        Moisture = 30
    }
}
