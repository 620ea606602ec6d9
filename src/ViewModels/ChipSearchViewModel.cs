/*
 * Exposes the chip list that the search view binds to. Chips is null until something assigns it,
 * and every assignment raises a change notification for the whole list.
 */
using WellaZo.Models;
using System.Collections.Generic;

namespace WellaZo.ViewModels
{
    public class ChipSearchViewModel : BaseViewModel
    {
        private List<SOC_Chip> chips;
        public List<SOC_Chip> Chips
        {
            get { return chips; }
            set { chips = value; OnPropertyChanged("Chips"); }
        }

        public ChipSearchViewModel()
        {

        }
    }
}
