/*
 * Declares an empty view model with only a parameterless constructor.
 */
using GalaSoft.MvvmLight.Command;


namespace FenmeVex.ViewModel.Main
{
    public class BaseMainPageViewModel
    {
        public BaseMainPageViewModel() 
        { 
        }

    } 

}
