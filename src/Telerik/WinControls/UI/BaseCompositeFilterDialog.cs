/*
 * Abstract dialog form whose subclasses take a column and filter descriptor through Initialize and
 * expose a descriptor through FilterDescriptor.
 */
using System.Windows.Forms;
using Telerik.WinControls.Data;

namespace Telerik.WinControls.UI
{
    public abstract class BaseCompositeFilterDialog : RadForm
    {
        protected BaseCompositeFilterDialog()
        {
        }

        /// <summary>
        /// Each subclass decides how the column, the starting descriptor and the typed-editor flag
        /// set up the dialog.
        /// </summary>
        public abstract void Initialize(GridViewDataColumn dataColumn, FilterDescriptor filterDescriptor, bool useTypedEditors);

        public abstract FilterDescriptor FilterDescriptor { get; }
    }
}
