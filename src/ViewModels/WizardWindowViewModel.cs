/*
 * A view model with no properties or commands of its own; it only supplies a fixed title string.
 */
using Catel.Data;

using Catel.MVVM;



using RalleVan.Models;



namespace RalleVan.ViewModels

{
    public class WizardWindowViewModel : ViewModelBase

    {

        







        public WizardWindowViewModel()

	    {

              

           

	    }





        public override string Title { get { return "View model title"; } }

    }



}
