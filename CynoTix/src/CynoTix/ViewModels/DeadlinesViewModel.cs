/*
 * Page view model with no state or behavior of its own.
 */
using BelriTro.ViewModels;

namespace CynoTix.ViewModels
{
    public class DeadlinesViewModel : BaseViewModel
    {
        public DeadlinesViewModel()
        {
        }
    }
}
