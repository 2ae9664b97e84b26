/*
 * Exposes commands that create, fill and trim the customer list of the owning worksheet view
 * model's Worksheet. CreateCustomersList may run only while Customers is null and AddCustomer only
 * once it exists, so creating must come before adding. Deleting needs the selected item passed as
 * the command parameter. Each command is built on first read and then cached, so bindings keep
 * getting the same instance.
 */
using System.Collections.ObjectModel;
using System.Windows.Input;
using IxdeRio.DevTrackingTool.UI.Models;
using IxdeRio.Wpf.Common.Commands;

namespace IxdeRio.DevTrackingTool.UI.ViewModels
{

    public class CustomersListViewModel : WorksheetChildViewModelBase
    {
        #region ICommand Propeties
        private ICommand createCustomersListCommand;
        private ICommand addCustomerCommand;
        private ICommand deleteSelectedCustomerCommand;


        public ICommand CreateCustomersListCommand
        {
            get
            {
                if (createCustomersListCommand == null)
                {
                    createCustomersListCommand = new DelegateCommand(CreateCustomersList, CanCreateCustomersList);
                }
                return createCustomersListCommand;
            }
        }
        /// <summary>
        /// Gets add customer command instance.
        /// </summary>
        public ICommand AddCustomerCommand
        {
            get
            {
                if (addCustomerCommand == null)
                {
                    addCustomerCommand = new DelegateCommand(AddCustomer, CanAddCustomer);
                }
                return addCustomerCommand;
            }
        }
        /// <summary>
        /// Gets delete selected customer command instance.
        /// </summary>
        public ICommand DeleteSelectedCustomerCommand
        {
            get
            {
                if (deleteSelectedCustomerCommand == null)
                {
                    deleteSelectedCustomerCommand = new DelegateCommand<object>(DeleteSelectedCustomer, CanDeleteSelectedCustomer);
                }
                return deleteSelectedCustomerCommand;
            }
        }
        #endregion

        /// <summary>
        /// Initializes a new instance of the <b>CustomersListViewModel</b> class.
        /// </summary>
        /// <param name="ownerWorksheetViewModel"></param>
        public CustomersListViewModel(WorksheetViewModel ownerWorksheetViewModel)
            : base(ownerWorksheetViewModel)
        {

        }
        /// <summary>
        /// Replaces Customers with a new empty collection. It is guarded by CanCreateCustomersList,
        /// so an existing list is not overwritten through the command.
        /// </summary>
        private void CreateCustomersList()
        {
           OwnerWorksheetViewModel.Worksheet.Customers = new ObservableCollection<Customer>();
        }
        private bool CanCreateCustomersList()
        {
            return OwnerWorksheetViewModel.Worksheet.Customers == null;
        }
        private void AddCustomer()
        {
            // Adds a blank Customer to the end of the list. It relies on CanAddCustomer, because
            // Customers must be non-null here.
            Customer c = new Customer();
            ownerWorksheetViewModel.Worksheet.Customers.Add(c);
        }
        private bool CanAddCustomer()
        {
            return ownerWorksheetViewModel.Worksheet.Customers != null;
        }
        private void DeleteSelectedCustomer(object selectedItem)
        {
            // A selected item that is not a Customer casts to null. IndexOf gives -1 when no
            // matching entry exists, and then nothing is removed, so a stale selection is simply
            // ignored.
            int selectedIndex = OwnerWorksheetViewModel.Worksheet.Customers.IndexOf(selectedItem as Customer);
            if (selectedIndex != -1)
            {
                OwnerWorksheetViewModel.Worksheet.Customers.RemoveAt(selectedIndex);
            }
        }
        private bool CanDeleteSelectedCustomer(object selectedItem)
        {
            // Checks only that something is selected, not that it belongs to the list or that the
            // list exists.
            return selectedItem != null;
        }
    }

}
