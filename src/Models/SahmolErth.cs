/*
 * The four shares of one heir, copied from a Person by AutoMapper; CalculateErth sums them and
 * subtracts SahmByNaghs.
 */
namespace ErthOnline.Models
{
    /// <summary>
    /// An heir's result of Repository.Calc.
    /// </summary>
    public class SahmolErth
    {
        public string FullName { get; set; }
        public double SahmByFarz { get; set; }
        public double SahmByGherabat { get; set; }
        public double SahmByRad { get; set; }
        public double SahmByNaghs { get; set; }
    }
}
