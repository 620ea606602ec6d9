/*
 * Pairs a RAL color identifier with its MPC number; ToString returns the identifier, so lists of
 * these show it.
 */
namespace WellaZo.Models
{
    public class RAL_Conversion
    {
        public string COLOR_ID_NUMBER { get; set; }
        public string MPC_NUMBER { get; set; }

        public override string ToString()
        {
            return COLOR_ID_NUMBER;
        }
    }
}
