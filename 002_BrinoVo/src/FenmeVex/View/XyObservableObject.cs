/*
 * Subclass of MvvmLight's ObservableObject that adds no members of its own.
 */
using GalaSoft.MvvmLight;

namespace FenmeVex.View
{
    public class XyObservableObject : ObservableObject
    {
        public XyObservableObject()
        {

        }
    }
}
