/*
 * Hands an IAnnotationView to the XyBaseWindowViewModel base and also keeps its own private
 * reference to the same view, alongside two public close methods.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using FenmeVex.View;

namespace FenmeVex.ViewModel
{
    public class AnnotationViewModel:XyBaseWindowViewModel<IAnnotationView>
    {
        private readonly IAnnotationView annotationView;
        public AnnotationViewModel(IAnnotationView annotationView):base(annotationView)
        {
            this.annotationView = annotationView;
        }


        public void CloseWindow()
        {
            
        }

        public void CloseToolbar()
        {
           
        }
    }
}
