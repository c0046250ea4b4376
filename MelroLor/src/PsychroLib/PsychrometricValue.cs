namespace PsychroLib
{
    /// <summary>
    /// One moist-air state, in the units of the Psychrometrics that computed it.
    /// </summary>
    public class PsychrometricValue
    {
        public double TDryBulb { get; set; }
        public double TWetBulb { get; set; }
        public double TDewPoint { get; set; }
        public double Pressure { get; set; }
        public double HumRatio { get; set; }
        public double RelHum { get; set; }
        public double VapPres { get; set; }
        public double MoistAirEnthalpy { get; set; }
        public double MoistAirVolume { get; set; }
        public double DegreeOfSaturation { get; set; }
    }
}
