/*
 * Page base class for call pages; it adds no behavior of its own.
 */
using System.Windows.Controls;
using FenmeVex.ViewModel;
using System.Windows;

namespace FenmeVex.View.CallWindows
{
    public class BaseCallPage : Page
    {
        public BaseCallPage():base()
        {


        }


    }
}
