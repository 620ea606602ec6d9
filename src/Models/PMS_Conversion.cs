/*
 * Pairs a PMS color name with its MPC number; ToString returns the name, so lists of these show
 * names.
 */
namespace WellaZo.Models
{
    public class PMS_Conversion
    {
        public string COLOR_NAME { get; set; }
        public string MPC_NUMBER { get; set; }

        public override string ToString()
        {
            return COLOR_NAME;
        }
    }
}
