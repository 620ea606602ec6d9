/*
 * Pairs an RGB color identifier with its MPC number; ToString returns the identifier, so lists of
 * these show it.
 */
namespace WellaZo.Models
{
    public class RGB_Conversion
    {
        public string COLOR_ID_NUMBER { get; set; }
        public string MPC_NUMBER { get; set; }

        public override string ToString()
        {
            return COLOR_ID_NUMBER;
        }
    }
}
