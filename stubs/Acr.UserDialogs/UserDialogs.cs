// Stand-in for the Acr.UserDialogs package, which no registry here serves: it holds only the
// members the app calls, and shows the loading indicator as a line on the phone stand-in's output.
using System;

namespace Acr.UserDialogs
{
    public class UserDialogs
    {
        public static UserDialogs Instance { get; } = new UserDialogs();

        public void ShowLoading()
        {
            Console.WriteLine("LOADING ...");
        }

        public void HideLoading()
        {
            Console.WriteLine("LOADING done");
        }
    }
}
