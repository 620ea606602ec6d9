/*
 * Pairs a CMYK color identifier with its MPC number; ToString returns the identifier, so lists of
 * these show the identifier.
 */
namespace WellaZo.Models
{
    public class CMYK_Conversion
    {
        public string COLOR_ID_NUMBER { get; set; }
        public string MPC_NUMBER { get; set; }

        public override string ToString()
        {
            return COLOR_ID_NUMBER;
        }
    }
}
